using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays a scenario: the tree of command lines under its root entry, run by ScenarioStages. The root
/// block is the first thread; "nested thread=" blocks add more. Every thread is updated each frame
/// until it finishes. Disabling the component pauses the scenario.
/// </summary>
public class ScenarioPlayer : MonoBehaviour
{
	/// <summary>
	/// Variables shared by every scenario and by scene code, kept across scenes. Keys carry their
	/// brackets ("[next]"); each line has them replaced by their values before it runs.
	/// </summary>
	public static readonly Dictionary<string, string> global_vars = new Dictionary<string, string>();
	/// <summary>
	/// Object variables shared by every scenario, keyed "{name}".
	/// </summary>
	public static readonly Dictionary<string, UnityEngine.Object> global_obj_vars = new Dictionary<string, UnityEngine.Object>();
	/// <summary>
	/// The global variables seen through a stage, so they are read and written on the same rules as a
	/// block's own variables.
	/// </summary>
	private static readonly ScenarioStages.Stage globals = new ScenarioStages.Stage { substitutes = global_vars, obj_substitutes = global_obj_vars };

	/// <summary>
	/// The scenario: its sub-entries are the lines of the root block.
	/// </summary>
	public ScenarioEntry scenario = new ScenarioEntry();
	/// <summary>
	/// Text in round brackets is a comment.
	/// </summary>
	public bool UseBracketComments;
	/// <summary>
	/// Each line is logged as it runs.
	/// </summary>
	public bool PrintTrace;
	/// <summary>
	/// The running threads; blocks may add to it while it is updated.
	/// </summary>
	[NonSerialized]
	public List<ScenarioThread> threads = new List<ScenarioThread>();

	/// <summary>
	/// The clock that "anim T0=/T1=" times are read on: the sound set with "syncto sound=" while it
	/// lives, else real or game time as "syncto" chose.
	/// </summary>
	public static float SyncTime
	{
		get
		{
			if (SyncTimeSound != null)
				return SyncTimeSound.time;
			return SyncTimeRealtime ? Time.realtimeSinceStartup : Time.time;
		}
	}
	public static bool SyncTimeRealtime { get; set; }
	public static AudioSource SyncTimeSound { get; set; }

	public static bool GetBoolVar(string name, bool dflt = false, bool add_brackets = false)
	{
		return globals.GetBoolVar(name, dflt, add_brackets);
	}
	public static void SetBoolVar(string name, bool v, bool add_brackets = false)
	{
		globals.SetBoolVar(name, v, add_brackets);
	}
	public static void SetIntVar(string name, int v, bool add_brackets = false)
	{
		globals.SetIntVar(name, v, add_brackets);
	}
	public static void SetFloatVar(string name, float v, bool add_brackets = false)
	{
		globals.SetFloatVar(name, v, add_brackets);
	}
	public static void SetObjVar(string name, UnityEngine.Object v, bool add_brackets = false)
	{
		globals.SetObjVar(name, v, add_brackets);
	}
	public static UnityEngine.Object GetObjVar(string name, UnityEngine.Object dflt = null, bool add_brackets = false)
	{
		return globals.GetObjVar(name, dflt, add_brackets);
	}

	void Awake()
	{
		// One static handler, however many players there are.
		SceneManager.sceneLoaded -= OnSceneLoaded;
		SceneManager.sceneLoaded += OnSceneLoaded;
	}

	static void OnSceneLoaded(Scene scene, LoadSceneMode mode)
	{
		foreach (Action hook in Hooks(info => info.OnLevelWasLoaded))
			hook();
	}

	/// <summary>
	/// Each command class's hook once, though it is registered under several names.
	/// </summary>
	static IEnumerable<Action> Hooks(Func<ScenarioStages.StageInfo, Action> hook)
	{
		return ScenarioStages.StageInfos.Values.Select(hook).Where(h => h != null).Distinct().ToList();
	}

	void Start()
	{
		foreach (Action hook in Hooks(info => info.OnScenarioInit))
			hook();

		ScenarioStages.Stage root = ScenarioStages.Stage_Nested.Create(null, scenario);
		root.scenario_player = this;
		root.substitutes = new Dictionary<string, string>();
		root.obj_substitutes = new Dictionary<string, UnityEngine.Object>();
		ScenarioThread thread = new ScenarioThread(name, root);
		root.scenario_thread = thread;
		threads.Add(thread);
		root.Init("nested", new string[0]);
	}

	void Update()
	{
		// By index: a thread started during this loop runs in the same frame.
		for (int i = 0; i < threads.Count; i++)
			threads[i].Update();
		threads.RemoveAll(t => t.finished);
	}

	void OnGUI()
	{
		for (int i = 0; i < threads.Count; i++)
			threads[i].OnGUI();
	}
}
