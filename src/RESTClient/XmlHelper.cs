using System.IO;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using UnityEngine;

namespace RESTClient
{
    public static class XmlHelper
    {
        /// <summary>
        /// Loads the content of the specified file name inside the "Resources" folder and creates a new <code>XmlDocument</code>
        /// </summary>
        /// <param name="filename">The name of the file to load inside the Resources folder</param>
        /// <returns>Returns a new <code>XmlDocument</code> instance containing the content the specified file</returns>
        public static XmlDocument LoadResourceDocument(string filename)
        {
            var source = LoadResourceText(filename);

            var sourceXML = new XmlDocument();
            // With no resolver, external references in the document are not fetched.
            sourceXML.XmlResolver = null;
            sourceXML.LoadXml(source);

            return sourceXML;
        }

        /// <summary>
        /// Loads the content of the specified file name inside the "Resources" folder
        /// </summary>
        /// <param name="filename">The name of the file to load inside the Resources folder</param>
        /// <returns>Returns the content of the file as a string </returns>
        public static string LoadResourceText(string filename)
        {
            // filename is relative to a Resources folder and has no extension. A missing asset
            // makes Load return null and the .text access throw NullReferenceException. An asset
            // that is not text fails the cast.
            var textAsset = (TextAsset)Resources.Load(filename);
            return textAsset.text;
        }

        public static string LoadAsset(string filepath, string extension = ".xml")
        {
            // extension is appended directly, so filepath must not include it. A missing file
            // throws from File.ReadAllText.
            var filename = Path.Combine(Application.dataPath, filepath + extension);
            return File.ReadAllText(filename);
        }

        public static T FromXml<T>(string xml)
        {
            var serializer = new XmlSerializer(typeof(T));
            // DTDs are ignored and nothing external is resolved while deserializing.
            var settings = new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, XmlResolver = null };
            using (var stream = new MemoryStream(Encoding.UTF8.GetBytes(xml)))
            using (var reader = XmlReader.Create(stream, settings))
            {
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
