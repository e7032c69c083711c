/*
 * Raises Selected after the base ButtonWidget touch handling, with this button as sender and empty
 * event arguments.
 */
using System;

public class GenericButton : ButtonWidget
{
	public event EventHandler<EventArgs> Selected;

	protected void OnSelected(EventArgs e)
	{
		EventHandler<EventArgs> eventHandler = this.Selected;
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
