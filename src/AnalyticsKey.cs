/*
 * Builds underscore-joined analytics key strings from a seven-slot array indexed by the private
 * KeyParameters enum, so the slot order Mode, Module, Store, Topic, Action, Lang, Country is also
 * the order in the output. The constructor fills Module, Topic and Action, using "unknown" for
 * null or empty input, and sets Store to "all". The chainable Set and Mark methods each overwrite
 * one slot and return the same instance. Create or ToString then joins the non-empty slots with
 * "_", so ("shop", "buy", "tap") followed by MarkAsTest gives "test_shop_all_buy_tap".
 */
using System;
using System.Linq;

/// <summary>
/// Build string
/// </summary>
public class AnalyticsKey
{
    private const string _defaultStoreValue = "all";
    private const string _emptyParameterValue = "unknown";

    // Store
    private string[] _parameters;

    // Ctr

    public AnalyticsKey(string module, string topic, string action)
    {
        // The array length is the enum's name count, seven here; Mode, Lang and Country stay null
        // until set and are skipped when joining.
        _parameters = new string[_numberOfParameters];
        _parameters[(int)KeyParameters.Module] = string.IsNullOrEmpty(module) == false ? module : _emptyParameterValue;
        _parameters[(int)KeyParameters.Store] = _defaultStoreValue;
        _parameters[(int)KeyParameters.Topic] = string.IsNullOrEmpty(topic) == false ? topic : _emptyParameterValue;
        _parameters[(int)KeyParameters.Action] = string.IsNullOrEmpty(action) == false ? action : _emptyParameterValue;
    }

    /// <summary>
    /// Caches the enum name count in __numberOfParameters, whose initial -1 marks it as not yet
    /// computed.
    /// </summary>
    private static int _numberOfParameters
    {
        get
        {
            if (__numberOfParameters == -1)
            {
                __numberOfParameters = Enum.GetNames(typeof(KeyParameters)).Length;
            }
            return __numberOfParameters;
        }
    }

    public string[] parameters { get { return _parameters; } }

    // Methods

    public static string GetStoreShortName(MageAppStore store)
    {
        // Any value other than apple, amazon or google maps to "all", the same text the
        // constructor puts in the Store slot.
        switch (store)
        {
            case MageAppStore.apple: return "app";
            case MageAppStore.amazon: return "ama";
            case MageAppStore.google: return "goo";
            default: return _defaultStoreValue;
        }
    }

    public static string Create(AnalyticsKey key)
    {
        // Null or empty slots are dropped, so no doubled underscores appear; with only the
        // constructor's values, ("shop", "", "tap") yields "shop_all_unknown_tap".
        return string.Join("_", key.parameters.Where(s => string.IsNullOrEmpty(s) == false).ToArray());
    }

    // Methods : Modification
    public AnalyticsKey SetStore(MageAppStore store)
    {
        _parameters[(int)KeyParameters.Store] = GetStoreShortName(store);
        return this;
    }

    public AnalyticsKey SetStore()
    {
        SetStore(MgUnityExtension.AutoDetect(MageAppStore.std));
        return this;
    }

    public AnalyticsKey SetLanguage(MageAppUILang lang)
    {
        _parameters[(int)KeyParameters.Lang] = MgUnityExtension.ConvertToString(lang);
        return this;
    }

    public AnalyticsKey SetLanguage()
    {
        SetLanguage(AppState.instance.currentLang);
        return this;
    }

    public AnalyticsKey SetCountry(MageAppCountryCode countryCode)
    {
        _parameters[(int)KeyParameters.Country] = MgUnityExtension.ConvertToString(countryCode);
        return this;
    }

    public AnalyticsKey MarkAsExperimental()
    {
        _parameters[(int)KeyParameters.Mode] = "exp";
        return this;
    }

    public AnalyticsKey MarkAsTest()
    {
        _parameters[(int)KeyParameters.Mode] = "test";
        return this;
    }

    public override string ToString()
    {
        return string.Join("_", parameters.Where(s => string.IsNullOrEmpty(s) == false).ToArray());
    }

    private enum KeyParameters
    {
        Mode,
        Module,
        Store,
        Topic,
        Action,
        Lang,
        Country
    }

    private static int __numberOfParameters = -1;
}
