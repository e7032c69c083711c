// Stand-in for the REST client library's RestClient base class and its Method enum (the library's
// own request/response classes are not in the source; the helpers in src/RESTClient are).
using System;

namespace RESTClient
{
    public enum Method
    {
        GET,
        PUT,
        DELETE
    }

    /// <summary>
    /// A service client: holds the base URL that its requests are built on.
    /// </summary>
    public class RestClient
    {
        public RestClient(string url, bool forceHttps = true)
        {
            if (forceHttps && url != null && url.StartsWith("http://", StringComparison.OrdinalIgnoreCase))
            {
                url = "https://" + url.Substring("http://".Length);
            }
            Url = url;
        }

        public string Url { get; private set; }
    }
}
