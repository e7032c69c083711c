using System.Collections.Generic;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    /// <summary>
    /// Animation settings of icons and banners from the remote settings iconAnimation and
    /// bannerAnimation, e.g. "useIntro=1, useBckg=true, bckgDelay=3-6, switchDelay=1". A key that
    /// is missing or does not parse keeps its default (PromoAnimationSettings). Read on each use,
    /// so a remote settings update applies to the next promo.
    /// </summary>
    public static class CPAnimRemoteSettings
    {
        public static PromoAnimationSettings iconSettings
        {
            get { return Read(CPRemoteSettings.iconAnimationKey); }
        }

        public static PromoAnimationSettings bannerSettings
        {
            get { return Read(CPRemoteSettings.bannerAnimationKey); }
        }

        private static PromoAnimationSettings Read(string key)
        {
            var settings = new PromoAnimationSettings();
            Dictionary<string, string> values = CPRemoteSettings.ParseRemoteSettingsString(key);
            string value;
            if (values.TryGetValue("disabled", out value)) CPRemoteSettings.TryParseBool(value, ref settings.disabled);
            if (values.TryGetValue("useIntro", out value)) CPRemoteSettings.TryParseBool(value, ref settings.useIntro);
            if (values.TryGetValue("useBckg", out value)) CPRemoteSettings.TryParseBool(value, ref settings.useBckg);
            if (values.TryGetValue("useSwitchDelay", out value)) CPRemoteSettings.TryParseBool(value, ref settings.useSwitchDelay);
            if (values.TryGetValue("useBckgDelay", out value)) CPRemoteSettings.TryParseBool(value, ref settings.useBckgDelay);
            if (values.TryGetValue("switchDelay", out value)) TryParseInterval(value, ref settings.switchDelay);
            if (values.TryGetValue("bckgDelay", out value)) TryParseInterval(value, ref settings.bckgDelay);
            return settings;
        }

        /// <summary>
        /// "min-max" or a single value (seconds).
        /// </summary>
        private static bool TryParseInterval(string value, ref FloatInterval interval)
        {
            string[] parts = value.Split('-');
            float min, max;
            if (parts.Length < 1 || parts.Length > 2 || !float.TryParse(parts[0], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out min))
            {
                return false;
            }
            max = min;
            if (parts.Length == 2 && !float.TryParse(parts[1], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out max))
            {
                return false;
            }
            interval = new FloatInterval(min, max);
            return true;
        }
    }
}
