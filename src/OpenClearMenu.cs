/*
 * Opens the clear menu on touch, optionally behind a parental gate, and logs an analytics event at
 * each step. The view-mode bit is set and BeforeCreateUIView is broadcast before the gate appears.
 * Passing the gate calls OnAction. Either of the other two gate callbacks clears the bit again and
 * broadcasts CancelCreateUIView, so listeners get a matching pair.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.Collections.Generic;

public class OpenClearMenu : OpenUIView
{
	private AppState			_appStateCustom;

	
	protected override void DoAwake() 
	{
		_appStateCustom = GlobalSingletonBehaviour<AppState>.instance;
		base.DoAwake();
	}
	
	protected override void DoTouch() 
	{

		Analytics.CustomEvent("OpenClearMenu", new Dictionary<string, object>
		{
			{ "action", "touch" }
		});
		
		// only for exception issue
		if (_appStateCustom == null)
		{
			_appStateCustom = GlobalSingletonBehaviour<AppState>.instance;
		}

		// A disabled widget or the global widget lock returns before the mode bit is set, so there
		// is nothing to undo.
		if (!widgetSettings.canExecute || _appStateCustom.lockWidgets)
		{
			return;
		}
		
		_appStateCustom.uiViewMode |= modeUIView;
		Messenger.Broadcast<MageAppUIViewMode>("MageAppUIViewEvent.BeforeCreateUIView", modeUIView);
		
		if (widgetSettings.parentalGate)
		{
			_appStateCustom.parentalGateSvc.CreateUIView(
				delegate(MonoBehaviour obj)
				{ 
					Analytics.CustomEvent("OpenClearMenu", new Dictionary<string, object>
					{
						{ "action", "open" }
					});
					OnAction(); 
				},
				delegate(MonoBehaviour obj)
				{
					Analytics.CustomEvent("OpenClearMenu", new Dictionary<string, object>
					{
						{ "action", "destroy" }
					});
					_appStateCustom.uiViewMode &= ~modeUIView;
					Messenger.Broadcast<MageAppUIViewMode>("MageAppUIViewEvent.CancelCreateUIView", modeUIView);
				},
				delegate(MonoBehaviour obj)
				{
					Analytics.CustomEvent("OpenClearMenu", new Dictionary<string, object>
					{
						{ "action", "destroy" }
					});
					_appStateCustom.uiViewMode &= ~modeUIView;
					Messenger.Broadcast<MageAppUIViewMode>("MageAppUIViewEvent.CancelCreateUIView", modeUIView);
				}
			);
		}
		else
		{
			OnAction();
		}
		
	}
	
	protected override bool DoBreakTouch() 
	{
		// всегда возращает false, т.к. этот функционал сделали в одном из модуле вне меню.
		return false;
	}
}
