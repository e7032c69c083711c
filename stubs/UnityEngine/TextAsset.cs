// Stand-in for the Unity engine's TextAsset: a text file read from Resources/ (or a bundle folder).
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly string _text;

        internal TextAsset(byte[] bytes)
        {
            _text = Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
        }

        public string text { get { return _text; } }
        public override string ToString() { return _text; }
    }
}
