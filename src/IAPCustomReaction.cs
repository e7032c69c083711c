using UnityEngine;
using FullInspector;

public class IAPCustomReaction : ButtonWidget
{
	// Новый скрипт который принимает ссылку на кнопку разрешения, и вернет значение как вызов парентальгейта
	[InspectorCategory("Custom")]
	public GameObject 						parentLock;

	protected override void DoTouch() 
	{
		base.DoTouch();
		
		// parentLock must carry an IAPUILockButton; the base touch handling runs first.
		IAPUILockButton btn = parentLock.GetComponent<IAPUILockButton>();
		btn.DependencyDoTouch();
	}
}
