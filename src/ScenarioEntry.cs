using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One line of a scenario: its text, the object it is attached to and the lines nested under it.
/// Foldout commands (nested, if, macro, clone, ...) own their sub-entries; for other commands the
/// sub-entries only bring more objects.
/// </summary>
[System.Serializable]
public class ScenarioEntry
{
	/// <summary>
	/// The command line text.
	/// </summary>
	public string val_data = string.Empty;
	/// <summary>
	/// The object the line acts on; a line naming an object variable replaces it when parsed.
	/// </summary>
	public UnityEngine.Object obj_data;
	/// <summary>
	/// The nested lines, never null.
	/// </summary>
	public List<ScenarioEntry> subentries = new List<ScenarioEntry>();

	public int subentries_count
	{
		get { return subentries.Count; }
	}
}
