/// <summary>
/// Names of the events the game sends to PlayMaker's global events.
/// </summary>
public static class MgEvents
{
    public const string GFVButtonDoTouch = "MG_GFV_BUTTON_DO_TOUCH";
}
