/*
 * Keeps the screen awake and, on the first run only, raises the target frame rate to at least 60;
 * later instances instead stop their attached Animation. Once no animation is playing, LateUpdate
 * starts a single coroutine that unloads unused assets, waits 0.2 seconds, then loads the scene
 * whose index AppState holds.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections;

public class LoadScene : MonoBehaviour
{
    /// <summary>
    /// Static, so it stays false for every instance created after the first Start.
    /// </summary>
    static bool _isFirstRun = true;
    bool _isLoadingLevel;
    Animation _anim;

    void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;

        _isLoadingLevel = false;
        _anim = GetComponent<Animation>();

        if (_isFirstRun)
        {
            if (Application.targetFrameRate < 60)
            {
                Application.targetFrameRate = 60;
            }

            _isFirstRun = false;
        }
        else
        {
            if (_anim)
            {
                _anim.Stop();
            }
        }
    }

    IEnumerator LoadLevel()
    {
        _isLoadingLevel = true;

        Resources.UnloadUnusedAssets();
        // Short pause before loading the next scene; avoids freezes on low-end devices.
        yield return new WaitForSeconds(0.2f);

        SceneManager.LoadScene(GlobalSingletonBehaviour<AppState>.instance.loadingSceneIndex);
    }

    void LateUpdate()
    {
        // Without this guard a new LoadLevel coroutine would start each frame during the 0.2
        // second wait.
        if (_isLoadingLevel)
        {
            return;
        }

        if (!_anim || !_anim.isPlaying)
        {
            StartCoroutine(LoadLevel());
        }
    }
}
