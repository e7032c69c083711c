/*
 * Waits two end-of-frame yields, then starts the load menu's Loading coroutine with the audio
 * bundle's download progress.
 */
using UnityEngine;
using System.Collections;

public class LoadMenuInitialize : MonoBehaviour
{
    [SerializeField]
    private GameObject LoadMenu;

    IEnumerator Start()
    {
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        Initialize();
    }

    public bool Initialize()
    {
        // With no AudioBundle instance nothing starts, and Start ignores the false result, so
        // there is no retry.
        if (Beldero.Utils.MonoBehaviourSingleton<AudioBundle>.Instance == null)
            return false;

        var progress = Beldero.Utils.MonoBehaviourSingleton<AudioBundle>.Instance.DownloadingProgress;
        StartCoroutine(LoadMenu.GetComponent<LoadMenuControll>().Loading(progress));
        return true;
    }
}
