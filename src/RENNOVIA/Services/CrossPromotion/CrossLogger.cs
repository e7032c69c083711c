using System;
using System.Globalization;
using System.Text;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    /// <summary>
    /// Console output of the cross-promotion services: "tag: " followed by the message parts joined
    /// as they are, so callers put their own spaces between parts. The tag is coloured with the
    /// colour of the caller's log settings.
    /// </summary>
    public static class CrossLogger
    {
        public enum MessageType
        {
            Info,
            Warning,
            Error
        }

        public static void LogInfoMsg(string tag, params object[] text)
        {
            LogMsg(MessageType.Info, Color.white, tag, text);
        }

        public static void LogErrorMsg(string tag, params object[] text)
        {
            LogMsg(MessageType.Error, Color.red, tag, text);
        }

        public static void LogMsg(MessageType msgType, Color color, string tag, params object[] text)
        {
            string message = "<color=#" + ToHex(color) + ">" + tag + "</color>: " + Join(text);
            switch (msgType)
            {
                case MessageType.Error:   Debug.LogError(message); break;
                case MessageType.Warning: Debug.LogWarning(message); break;
                default:                  Debug.Log(message); break;
            }
        }

        private static string Join(object[] text)
        {
            if (text == null) { return string.Empty; }
            StringBuilder result = new StringBuilder();
            foreach (object part in text)
            {
                // Numbers are written the same way whatever the device's culture.
                result.Append(part == null ? "null" : Convert.ToString(part, CultureInfo.InvariantCulture));
            }
            return result.ToString();
        }

        private static string ToHex(Color color)
        {
            return ToByte(color.r).ToString("X2") + ToByte(color.g).ToString("X2") + ToByte(color.b).ToString("X2");
        }

        private static int ToByte(float channel)
        {
            return Mathf.RoundToInt(Mathf.Clamp01(channel) * 255f);
        }
    }
}
