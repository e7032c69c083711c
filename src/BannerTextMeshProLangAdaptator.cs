/*
 * On start, turns off TextMeshPro auto-sizing on the same GameObject and sets a fixed font size
 * when the current UI language is zh, ko, hi, ja or zhTW. For any other language, the component's
 * own settings stay as they are.
 */
using UnityEngine;
using TMPro;
public class BannerTextMeshProLangAdaptator: MonoBehaviour {
    void Start () {
        TextMeshPro t = gameObject.GetComponent<TextMeshPro>();
        switch(GlobalSingletonBehaviour<AppState>.instance.currentLang)
        {
            case MageAppUILang.zh:
                t.enableAutoSizing = false;
                t.fontSize = 669;
            break;
            case MageAppUILang.ko:
                t.enableAutoSizing = false;
                t.fontSize = 826;
            break;
            case MageAppUILang.hi:
                t.enableAutoSizing = false;
                t.fontSize = 715;
            break;
            case MageAppUILang.ja:
                t.enableAutoSizing = false;
                t.fontSize = 502;
            break;
            case MageAppUILang.zhTW:
                t.enableAutoSizing = false;
                t.fontSize = 576;
            break;
        }
    }
    void Update () { }
}
