// Stand-in for the Unity engine's legacy WWW class: its URL escaping (form encoding, UTF-8, a space
// as "+").
namespace UnityEngine
{
    public class WWW
    {
        public static string EscapeURL(string s)
        {
            return System.Net.WebUtility.UrlEncode(s);
        }
    }
}
