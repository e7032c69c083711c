/*
 * Collects query parameters and renders them as a URL-escaped query string starting with "?", or
 * an empty string when none were added.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

namespace RESTClient {
	public class QueryParams {

		private Dictionary<string, string> parameters;

		public QueryParams () {
			parameters = new Dictionary<string, string>();
		}

		public void AddParam (string key, string value) {
			// Dictionary.Add throws on a duplicate key.
			parameters.Add(key, value);
		}

		public override string ToString() {
			if (parameters.Count == 0) {
				return string.Empty;
			}

			StringBuilder result = new StringBuilder ("?");
            foreach (var param in parameters)
            {
                var key = WWW.EscapeURL(param.Key);
                var value = WWW.EscapeURL(param.Value);
                result.Append(key + "=" + value + "&");
            }

            // Drops the trailing "&"; {a:1, b:2} yields "?a=1&b=2".
            result.Remove (result.Length - 1, 1);
            return result.ToString();
        }
	}
}
