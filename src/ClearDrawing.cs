/*
 * On touch, logs a clear event, recursively deletes the saved-textures folder if present, then
 * runs the base close behaviour.
 */
using UnityEngine;
using UnityEngine.Analytics;
using System.IO;
using System.Collections.Generic;

public class ClearDrawing : CloseUIView 
{
	protected override void DoTouch() 
	{

		Analytics.CustomEvent("OpenClearMenu", new Dictionary<string, object>
		{
			{ "action", "clear" }
		});
		
		if (Directory.Exists(Application.persistentDataPath + "/SavedTextures"))
		{ 
			Directory.Delete(Application.persistentDataPath + "/SavedTextures",true);
			
			// Sent only when the folder existed, so nothing is broadcast when there was nothing to
			// delete.
			Messenger.Broadcast ("DoClearMenu");

		}

		base.DoTouch();
	
	}
}
