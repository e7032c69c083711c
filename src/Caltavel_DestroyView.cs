/*
 * Broadcasts the message named by EventName on a mouse-down and whenever the application regains
 * focus, but only while a listener is registered for that name.
 */
using UnityEngine;

public class Caltavel_DestroyView : MonoBehaviour
{
	public GameObject View;

	public string EventName;

	private void OnMouseDownMT()
	{
		if (Messenger.eventTable.ContainsKey(this.EventName))
		{
			Messenger.Broadcast(this.EventName);
		}
	}

	private void OnApplicationFocus(bool focus)
	{
		if (focus && Messenger.eventTable.ContainsKey(this.EventName))
		{
			Messenger.Broadcast(this.EventName);
		}
	}
}
