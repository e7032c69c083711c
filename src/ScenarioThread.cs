/// <summary>
/// A strand of a scenario that runs alongside the others of its player: the player's own root
/// block, or a block started with "nested thread=tag". It carries the goto and stop state that the
/// blocks of the strand share.
/// </summary>
public class ScenarioThread
{
	/// <summary>
	/// The name shown with the strand's log lines.
	/// </summary>
	public string tag;
	/// <summary>
	/// The block the strand runs; the strand ends when it finishes.
	/// </summary>
	public ScenarioStages.Stage root_stage;
	/// <summary>
	/// The label being looked for; lines are skipped while it is set.
	/// </summary>
	public string goto_label = string.Empty;
	/// <summary>
	/// Whether the top block starts over to look for the label when it is not found below.
	/// </summary>
	public bool goto_loop;
	/// <summary>
	/// Set by a "^" line: every block of the strand exits.
	/// </summary>
	public bool stop_scenario;

	public ScenarioThread(string tag, ScenarioStages.Stage root_stage)
	{
		this.tag = tag;
		this.root_stage = root_stage;
	}

	public bool finished
	{
		get { return root_stage.is_finished; }
	}

	public void SetGoto(string label, bool loop)
	{
		goto_label = label;
		goto_loop = loop;
	}

	public void Update()
	{
		root_stage.Update();
	}

	public void OnGUI()
	{
		root_stage.OnGUI();
	}
}
