/// <summary>
/// How MgScreenFaderController fades the screen: OutContinued fades to black and holds it, In fades back
/// from black to the scene.
/// </summary>
public enum MageAppFadingMode
{
    In,
    OutContinued
}
