/*
 * Unity component and static helpers that forward ad, banner, toast and feedback-button requests
 * to the current Android activity through AndroidJavaClass. Each ad request first passes Rate, a
 * random percentage gate using the static rates. Start fetches an int array from the activity
 * through GetOpen and then asks for a banner. The static IsShowBanner is set after a showBannerAD
 * call succeeds and cleared when AndroidSdkResult receives a banner close message, so ShowBanner
 * does nothing while it is set. Most Java calls are wrapped in try/catch and only logged on
 * failure; ShowToast and CloseBanner are not.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using MG;

public class YAdsController : MonoBehaviour
{
    /// <summary>
    /// Calls logout on the current activity; any exception, such as when no Java VM is present, is
    /// swallowed without a log.
    /// </summary>
    public static void Exit()
    {
        Debug.Log("YAdsController Exit ");
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivityObject = jc.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivityObject.Call("logout");
        }
        catch (Exception e)
        {
            
        }
    }

    /// <summary>
    /// Percent chance, 0 to 100, that each ad kind passes Rate; static, so shared by every
    /// instance.
    /// </summary>
    static int insertRate = 100;
    static int videoRate = 100;
    static int bannerRate = 100;
    /// <summary>
    /// Null until GetOpen receives a null array from the activity and fills it with six entries.
    /// </summary>
    static int[] insertDelay;
    static int bannerDist = 120;
    static string customText = "";







    /// <summary>
    /// Calls showInteractionAD(type, desc) on the activity only if Rate(insertRate) passes; a Java
    /// failure is logged, not thrown.
    /// </summary>
    public static void ShowInsert(int type, string desc)
    {
        if (!Rate(insertRate))
        {
            Debug.Log("insert not show");
            return;
        }
        Debug.Log("YAdsController ShowInsert" + type);
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivityObject = jc.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivityObject.Call("showInteractionAD", type, desc);
        }
        catch (Exception e)
        {
            Debug.Log("::Insert未显示");
        }

    }
    /// <summary>
    /// Same pattern as ShowInsert, gated by videoRate and calling showRewardVideo.
    /// </summary>
    public static void ShowVideo(int type, string desc)
    {
        if (!Rate(videoRate))
        {
            Debug.Log("video not show");
            return;
        }
        Debug.Log("YAdsController ShowVideo" + type);
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivityObject = jc.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivityObject.Call("showRewardVideo", type, desc);
        }
        catch (Exception e)
        {
            Debug.Log("::::: 激励视频未显示  ");
        }
    }
  


    string GameID;
    string ChannelID;


    /// <summary>
    /// Keeps this object across scene loads only if an object named AndroidCallUnity exists at
    /// Start. GetOpen runs before ShowBanner, so rates are updated before the banner's Rate check.
    /// </summary>
    void Start()
    {
        Debug.Log("yyy YAdsController  " + this.gameObject.name);
        if (GameObject.Find("AndroidCallUnity"))
        {
            DontDestroyOnLoad(this.transform.gameObject);
        }
        GetOpen();
        ShowBanner();
    }


    /// <summary>
    /// Builds a new Java object of the named class rather than using the current activity. There is
    /// no try/catch, so a JNI failure reaches the caller and the log line is skipped.
    /// </summary>
    public static void ShowToast(string message)
    {
        AndroidJavaObject jo = new AndroidJavaObject("com.yy.yy.UnityActivity");

        jo.Call("ShowToast", message);
        Debug.Log("YAdsController ShowToast " + message);
    }




    /// <summary>
    /// Passes delay between type and desc, so the Java side must have a matching (int, long,
    /// String) overload.
    /// </summary>
    public static void ShowInsert(int type, string desc, long delay)
    {
        if (!Rate(insertRate))
        {
            Debug.Log("insert not show");
            return;
        }
        Debug.Log("YAdsController ShowInsert" + type);
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivityObject = jc.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivityObject.Call("showInteractionAD", type, delay, desc);
        }
        catch (Exception e)
        {

            Debug.Log("::::::三参 Insert未显示");
        }

    }

    /// <summary>
    /// Two gates in order: Rate(bannerRate), then IsShowBanner. If showBannerAD throws, the flag
    /// stays false and the next call retries.
    /// </summary>
    public static void ShowBanner()
    {
        if (!Rate(bannerRate)) { Debug.Log("banner not show"); return; }
        if (IsShowBanner)
        {
            Debug.Log("广告正在展示");
            return;
        }
        Debug.LogError("YAdsController ShowBanner"  );
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivityObject = jc.GetStatic<AndroidJavaObject>("currentActivity");


            currentActivityObject.Call("showBannerAD", "TOP");
            // Set only once the Java call returned; later calls then return early until a close
            // message arrives.
            IsShowBanner = true;
        }
        catch (Exception e)
        {
            Debug.Log(":::::  Banner未显示 ");
        }
      

    }

    /// <summary>
    /// Does not reset IsShowBanner and has no try/catch. The flag clears only through
    /// AndroidSdkResult, so ShowBanner stays blocked until the SDK reports a close.
    /// </summary>
    public static void CloseBanner()
    {
        Debug.Log("YAdsController CloseBanner");
        AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
        AndroidJavaObject currentActivityObject = jc.GetStatic<AndroidJavaObject>("currentActivity");
        currentActivityObject.Call("closeBanner");
    }


    /// <summary>
    /// Asks the activity for an int array through GetCustomText. For null, it resets all rates to
    /// 100 and sets insertDelay. For a non-null array, it logs each index and value, and only
    /// insertRate is set, to 100. On an exception the rates keep their previous values, which
    /// default to 100.
    /// </summary>
    void GetOpen()
    {


        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivityObject = jc.GetStatic<AndroidJavaObject>("currentActivity");
            int[] arr = currentActivityObject.Call<int[]>("GetCustomText");

            if (arr == null)
            {
                Debug.Log("::::::后台参数为空");

                insertRate = 100;
                videoRate = 100;
                bannerRate = 100;
                insertDelay = new[] { 300, 300, 300, 300, 300, 300 };
                return;
            }



            for (int i = 0; i < arr.Length; i++)
            {
                Debug.Log(string.Format("第{0}个元素={1}", i, arr[i]));
            }

            insertRate = 100;

        }
        catch (Exception e)
        {
            Debug.Log(":::::后台获取数据出错 ");
        }



    }

    /// <summary>
    /// Returns a fixed string; no Java call is made.
    /// </summary>
    public static string GetPackageName()
    {
        return "1111";
    }


    /// <summary>
    /// Random.Range(0, 100) returns an int from 0 to 99. Rate 100 always passes, rate 50 passes 50
    /// in 100, and rate 0 or below never passes.
    /// </summary>
    public static bool Rate(int rate)
    {
        // Strict greater-than, so a roll equal to rate fails: rate 30 passes on rolls 0 to 29
        // only.
        if (rate > UnityEngine.Random.Range(0, 100)) return true;

        return false;
    }
    /// <summary>
    /// Static banner-showing flag. ShowBanner sets it and AndroidSdkResult clears it.
    /// </summary>
    static bool IsShowBanner = false;
    /// <summary>
    /// Time.realtimeSinceStartup at the last reported banner close, in seconds and unaffected by
    /// timeScale.
    /// </summary>
    float lastover;
    /// <summary>
    /// Clears the banner flag only when msg contains BANNER, closed, 200 and the fixed close text,
    /// all case-sensitive. Any other message is ignored. A null msg throws on the first Contains.
    /// </summary>
    public void AndroidSdkResult(string msg)
    {
        if (msg.Contains("BANNER"))
        {
            if (msg.Contains("closed"))
            {
                if (msg.Contains("200") && msg.Contains("广告被关闭"))
                {
                    IsShowBanner = false;
                    lastover = Time.realtimeSinceStartup;
                }



            }

        }



    }

    // Update is called once per frame
    void Update()
    {

    }

    /// <summary>
    /// Calls showFeedbackBtn with four fixed integers; failure is logged.
    /// </summary>
    public static void ShowFeedback()
    {
        Debug.Log("::::ShowFeedback");
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivityObject = jc.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivityObject.Call("showFeedbackBtn", 100, 100, 116, 45);
        }
        catch (Exception e)
        {
            Debug.Log(":::::反馈按钮没有显示");
        }

    }
    /// <summary>
    /// Calls hideFeedBackBtn, whose casing differs from showFeedbackBtn. JNI method names must
    /// match the activity exactly.
    /// </summary>
    public static void HideFeedback()
    {
        Debug.Log("::::hideFeedBackBtn");
        try
        {
            AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
            AndroidJavaObject currentActivityObject = jc.GetStatic<AndroidJavaObject>("currentActivity");
            currentActivityObject.Call("hideFeedBackBtn");
        }
        catch (Exception e)
        {
            Debug.Log(":::::反馈按钮没有Hide");
        }
    }

}
