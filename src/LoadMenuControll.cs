/*
 * Shows a load menu while the audio download runs, then, once the download is done or no progress
 * object was given, applies the downloaded bundle, stops the pencil and plug animations, clears
 * its view-mode flag, reports completion with the elapsed time and destroys itself. Pressing the
 * close button takes the other way out: it clears the same flag, reports a skip and destroys the
 * menu. Awake subscribes to the button and OnDestroy unsubscribes, so the handler lives exactly as
 * long as the object.
 */
using Beldero.Utils;
using RENNOVIA.FileStorage;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class LoadMenuControll : MonoBehaviour
{
    [SerializeField] private GenericButton buttonClose;
    [SerializeField] private Transform pencil;
    [SerializeField] private Transform plug;
    [SerializeField] private Text text;
    private const float minTime = 0.05f;
    private float timePast;
    [SerializeField] private bool test = true;
    private int percentage;

    void Awake()
    {
        Debug.Log("::: += this.OnButtonClose;");
        buttonClose.Selected += OnButtonClose;
    }

    void Start()
    {
    }

    void OnDestroy()
    {
        Debug.Log("::: -= this.OnButtonClose;");
        buttonClose.Selected -= OnButtonClose;
    }

    public IEnumerator Loading(DownloadingProgress downloadingProgress)
    {
        // OR adds only the SceneObjectView bit, and the matching AND NOT at the end or on close
        // removes only that bit, leaving any other view flags as they were.
        AppState.instance.uiViewMode |= MageAppUIViewMode.SceneObjectView;
        percentage = 0;

        var beginning = Time.timeSinceLevelLoad;
        var pencilAnimation = pencil.GetComponent<Animation>();
        // The menu stays while the voices download, then the downloaded bundle is taken into use.
        while (downloadingProgress != null && !downloadingProgress.isDone)
        {
            yield return null;
        }
        MonoBehaviourSingleton<AudioBundle>.Instance.UpdateBundle();
        plug.GetComponent<Animation>().Stop();
        pencilAnimation.Stop();
        // Measured from when Loading began, so it includes the wait for the download; for example,
        // starting at 2.0 s and finishing at 7.5 s gives 5.5.
        timePast = Time.timeSinceLevelLoad - beginning;
        Debug.Log("time past: " + timePast);
        AppState.instance.uiViewMode &= ~MageAppUIViewMode.SceneObjectView;
        SomeAnalytics.SendLoadMenu(SomeAnalytics.LoadMenuAction.complete, timePast, percentage);
        Destroy(gameObject);
        yield break;
    }

    private void OnButtonClose(object o, System.EventArgs e)
    {
        StopAllCoroutines();
        AppState.instance.uiViewMode &= ~MageAppUIViewMode.SceneObjectView;
        // On a skip before Loading has finished, timePast still holds its earlier value, which is
        // 0 on a fresh instance.
        SomeAnalytics.SendLoadMenu(SomeAnalytics.LoadMenuAction.skip, timePast, percentage);
        Destroy(gameObject);
    }
}
