// Stand-in for I2 Localization's script access to terms (I2.Loc.ScriptLocalization): the terms are read from the
// tab-separated text asset Resources/I2Languages.txt (a header "Key<TAB>English<TAB>Russian...", then one term a
// line, "\n" in a text standing for a line break), in the column of the device's language, else the first one.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace I2.Loc
{
    public static class ScriptLocalization
    {
        static string[] _languages;
        static Dictionary<string, string[]> _terms;

        /// <summary>The term's text in the device's language (else the first language's); null for an unknown term.</summary>
        public static string Get(string term)
        {
            if (_terms == null)
                Read();
            string[] texts;
            if (term == null || !_terms.TryGetValue(term, out texts))
                return null;
            int column = Array.IndexOf(_languages, Application.systemLanguage.ToString());
            return column > 0 && column < texts.Length && texts[column] != "" ? texts[column] : texts[1];
        }

        static void Read()
        {
            _terms = new Dictionary<string, string[]>();
            var asset = Resources.Load<TextAsset>("I2Languages");
            string[] lines = asset == null ? new string[0] : asset.text.Replace("\r", "").Split('\n');
            _languages = lines.Length > 0 ? lines[0].Split('\t') : new string[0];
            for (int i = 1; i < lines.Length; i++)
            {
                string[] texts = lines[i].Replace("\\n", "\r\n").Split('\t');
                if (texts.Length > 1)
                    _terms[texts[0]] = texts;
            }
        }
    }
}
