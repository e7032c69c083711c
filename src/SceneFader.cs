using Mage.Effects;
using UnityEngine;

/// <summary>
/// Leaves the scene behind a fade: the screen fades to black, the scene loads, and the new one fades in.
/// </summary>
public class SceneFader : MonoBehaviour
{
    const float FadeSeconds = 0.5f;

    public void LoadScene(int index)
    {
        MgScreenFaderController.Run(MageAppFadingMode.OutContinued, FadeSeconds);
        StartCoroutine(MgCoroutineHelper.WaitThenCallback(FadeSeconds, () =>
        {
            AppState.instance.LoadScene(index);
            MgScreenFaderController.Run(MageAppFadingMode.In, FadeSeconds);
        }));
    }
}
