/*
 * Builds a "mailto:" URI for support. The subject is made from the product name and the body from
 * app and device details; both are percent-escaped with Uri.EscapeDataString and cached in fields.
 * A language-change message clears only the cached body, so the next touch rebuilds it with
 * headings in the new language. The listener is added in DoAwake and removed in DoDestroy.
 */
using System;
using System.Text;
using UnityEngine;
using FullInspector;
using Mage.Effects;


[DisallowMultipleComponent]
public class SupportButton : BaseOpenUrlButton
{
    private string _subject = string.Empty;
    private string _body = string.Empty;


    public SupportButton() : base() { }


    protected void OnChangeLangUI(MageAppUILang newLang)
    {
        _body = string.Empty;
    }
    
    
    protected override void DoAwake()
    {
        base.DoAwake();
        // base.DoAwake runs first so the analytics dictionary exists before anything else.
        Messenger.AddListener<MageAppUILang>("MageAppUIViewEvent.LangUI", OnChangeLangUI);
    }


    protected override void DoDestroy()
    {
        // Removes the listener only when the event key is present in Messenger's table.
        if(Messenger.eventTable.ContainsKey("MageAppUIViewEvent.LangUI"))
            Messenger.RemoveListener<MageAppUILang>("MageAppUIViewEvent.LangUI", OnChangeLangUI);
		base.DoDestroy();
    }
    
    
    public override string GetUri()
    {
        // Built once per instance; the language handler does not reset it, since it has no
        // localized text.
        if(string.IsNullOrEmpty(_subject))
        {
            _subject = "Support for : " + BundleInfoBindings.bundleProductName;
            _subject = Uri.EscapeDataString(_subject);
        }


        if(string.IsNullOrEmpty(_body))
        {
            string lineBreak = Environment.NewLine;
            // Each data line ends with ';' and a platform newline.
            string newline = ';' + lineBreak;
            string milestone = "--------------------------------------";
            AppSettings.AppInformation appInfo = AppSettings.instance.appInfo;
            string appVersion = Application.version;
            StringBuilder line = new StringBuilder();

            line.Append(milestone + lineBreak);
            // Russian headings appear only for ru; every other language gets English.
            if(GlobalSingletonBehaviour<AppState>.instance.currentLang == MageAppUILang.ru)
                line.Append("ТЕХНИЧЕСКАЯ ИНФОРМАЦИЯ ДЛЯ СЛУЖБЫ ПОДДЕРЖКИ:" + lineBreak);
            else line.Append("TECHNICAL INFORMATION FOR SUPPORT:" + lineBreak);
            line.Append(" - BUNDLE: " + BundleInfoBindings.bundleIdentifier + newline);
            line.Append(" - INTERNAL_NAME: " + appInfo.bundleIdentifier + " ("+appVersion + ")" + newline);
            line.Append(" - OS: " + SystemInfo.operatingSystem).Append("; " + SystemInfo.deviceModel + newline);
            line.Append(" - CPU: " + SystemInfo.processorType + newline);
            line.Append(" - GPU: " + SystemInfo.graphicsDeviceName).Append("; GPU_VER: " + SystemInfo.graphicsDeviceVersion + newline);
            line.Append(" - RAM: " + SystemInfo.systemMemorySize).Append("; GPU_RAM: " + SystemInfo.graphicsMemorySize + newline);
            line.Append(" - UNITY_VER: " + Application.unityVersion + newline);
            line.Append(milestone);
            if(GlobalSingletonBehaviour<AppState>.instance.currentLang == MageAppUILang.ru)
                line.Append(lineBreak + "ТЕКСТ СООБЩЕНИЯ:" + lineBreak + lineBreak);
            else line.Append(lineBreak + "ENTER YOUR MESSAGE:" + lineBreak + lineBreak);
            
            _body = line.ToString();
            // Escaping the whole body keeps its spaces and newlines intact inside the mailto
            // query.
            _body = Uri.EscapeDataString(_body);
        }
            
        return "mailto:feedback@support.example?subject=" + _subject + "&body=" + _body;
    }
}
