public static class ScenarioPlayer_Focuson
{
    /// <summary>
    /// The defaults of the focuson commands' options.
    /// </summary>
    public const float time = 0.5f;

    public const float size = 1f;

    public const float size_small = 1f;

    public const float hpos = 0f;

    public const float hpos_small = 0f;

    public const float vpos = 0f;

    public const float vpos_small = 0f;
}
