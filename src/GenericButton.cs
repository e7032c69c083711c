using System;
using System.Diagnostics;

public class GenericButton : ButtonWidget
{
	[DebuggerBrowsable(DebuggerBrowsableState.Never)]
	private EventHandler<EventArgs> _selected;

	/// <summary>
	/// The add and remove handlers use compare-and-swap loops, so concurrent subscribers never lose
	/// each other's handlers.
	/// </summary>
	public event EventHandler<EventArgs> Selected
	{
		add
		{
			EventHandler<EventArgs> eventHandler = this._selected;
			EventHandler<EventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				eventHandler = global::System.Threading.Interlocked.CompareExchange(ref this._selected, (EventHandler<EventArgs>)global::System.Delegate.Combine(eventHandler2, value), eventHandler);
			}
			while (eventHandler != eventHandler2);
		}
		remove
		{
			EventHandler<EventArgs> eventHandler = this._selected;
			EventHandler<EventArgs> eventHandler2;
			do
			{
				eventHandler2 = eventHandler;
				eventHandler = global::System.Threading.Interlocked.CompareExchange(ref this._selected, (EventHandler<EventArgs>)global::System.Delegate.Remove(eventHandler2, value), eventHandler);
			}
			while (eventHandler != eventHandler2);
		}
	}

	protected void OnSelected(EventArgs e)
	{
		// Copies the handler into a local first, so an unsubscribe between the null check and the
		// call cannot cause a null call.
		EventHandler<EventArgs> eventHandler = this._selected;
		if (eventHandler != null)
		{
			eventHandler(this, e);
		}
	}

	protected override void DoTouch()
	{
		base.DoTouch();
		OnSelected(new EventArgs());
	}
}
