/// <summary>
/// The on-screen debug log: lines are listed under the tag of the scenario thread that wrote them.
/// </summary>
public static class DebugGUI
{
	/// <summary>
	/// The tag the next log lines belong to.
	/// </summary>
	public static string LogTag { get; set; }
}
