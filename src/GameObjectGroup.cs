using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

/// <summary>
/// Stands for the children of its object that pass its filter: a scenario line on the group acts on
/// each of them instead of on the group itself. The "filter" command changes the filter.
/// </summary>
public class GameObjectGroup : MonoBehaviour
{
	/// <summary>
	/// The name a child must have (empty: any); with FilterRegex a pattern, with FilterPath the path
	/// below the group ("Body/Leg") is matched instead of the name.
	/// </summary>
	public string FilterName = string.Empty;
	/// <summary>
	/// The tag a child must have (empty: any).
	/// </summary>
	public string FilterTag = string.Empty;
	/// <summary>
	/// The layers a child may be on.
	/// </summary>
	public LayerMask FilterLayers = -1;
	/// <summary>
	/// All descendants, not only the direct children.
	/// </summary>
	public bool FilterChildren;
	/// <summary>
	/// The children that do not pass instead.
	/// </summary>
	public bool FilterInverse;
	public bool FilterRegex;
	public bool FilterPath;

	public IEnumerable<Transform> FilteredChildren()
	{
		var found = new List<Transform>();
		Gather(transform, string.Empty, found);
		return found;
	}

	void Gather(Transform parent, string path, List<Transform> found)
	{
		foreach (Transform child in parent)
		{
			string child_path = path + child.name;
			if (Passes(child, child_path) != FilterInverse)
				found.Add(child);
			if (FilterChildren)
				Gather(child, child_path + "/", found);
		}
	}

	bool Passes(Transform child, string path)
	{
		if (!string.IsNullOrEmpty(FilterName))
		{
			string subject = FilterPath ? path : child.name;
			if (FilterRegex ? !Regex.IsMatch(subject, FilterName) : subject != FilterName)
				return false;
		}
		if (!string.IsNullOrEmpty(FilterTag) && !child.CompareTag(FilterTag))
			return false;
		return (FilterLayers.value & (1 << child.gameObject.layer)) != 0;
	}
}
