namespace RESTClient
{
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    public static class UrlHelper
    {
        /// <summary>
        /// Construct a URI and add the query as a string
        /// </summary>
        /// <param name="baseUrl">Base URL</param>
        /// <param name="queryParams">Key-value pair used to configure the query</param>
        /// <returns>Returns the base URL and the query as a string. If the query is null returns the base URL unmodified.</returns>
        public static string BuildQuery(string baseUrl, Dictionary<string, string> queryParams=null, params string[] paths)
        {
            StringBuilder queryString = new StringBuilder();
            if (queryParams == null)
            {
                return BuildQuery(baseUrl, string.Empty + queryString, paths);
            }

            foreach (KeyValuePair<string, string> parameter in queryParams)
            {
                if (queryString.Length == 0)
                {
                    queryString.Append("?");
                }
                else
                {
                    queryString.Append("&");
                }

                queryString.Append(parameter.Key + "=" + parameter.Value);
            }

            return BuildQuery(baseUrl, string.Empty + queryString, paths);
        }

        public static string BuildQuery(string baseUrl, string queryString, params string[] paths)
        {
            StringBuilder url = new StringBuilder();

            url.Append(baseUrl);
            if (!baseUrl.EndsWith("/"))
            {
                url.Append("/");
            }

            foreach (var path in paths)
            {
                // Each segment is parted from what comes before it by one slash.
                if (url[url.Length - 1] != '/')
                {
                    url.Append("/");
                }
                url.Append(path);
            }

            // queryString is appended last and unchanged, so it must carry its own leading "?".
            url.Append(queryString);
            return string.Empty + url;
        }
    }
}
