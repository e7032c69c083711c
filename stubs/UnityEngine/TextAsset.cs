// Stand-in for the Unity engine's TextAsset: a text file read from Resources/ (or a bundle folder).
using System.Text;

namespace UnityEngine
{
    public class TextAsset : Object
    {
        readonly byte[] _bytes;
        readonly string _text;

        public TextAsset() : this("") { }
        public TextAsset(string text) { _text = text ?? ""; _bytes = Encoding.UTF8.GetBytes(_text); }
        internal TextAsset(byte[] bytes)
        {
            _bytes = bytes;
            _text = Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF');
        }

        public string text { get { return _text; } }
        public byte[] bytes { get { return _bytes; } }
        public override string ToString() { return _text; }
    }
}
