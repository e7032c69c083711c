// Stand-in for the Unity engine's Material and Shader. Nothing is drawn: a material keeps its
// shader and the colour properties it has, for the code that reads them back. A material of no
// particular shader has the default shader's "_Color" (white). Shader.Find knows no shader list and
// gives one Shader object per name.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> _byName = new Dictionary<string, Shader>();

        public static Shader Find(string name)
        {
            if (string.IsNullOrEmpty(name)) return null;
            Shader shader;
            if (!_byName.TryGetValue(name, out shader) || shader == null) _byName[name] = shader = new Shader { name = name };
            return shader;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();

        public Material()
        {
            _colors["_Color"] = Color.white;
        }

        public Material(Shader shader) : this()
        {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        /// <summary>A copy: same shader, name and properties.</summary>
        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            mainTexture = source.mainTexture;
            foreach (KeyValuePair<string, Color> pair in source._colors) _colors[pair.Key] = pair.Value;
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        /// <summary>The main texture ("_MainTex"); nothing is drawn with it.</summary>
        public Texture mainTexture { get; set; }

        public bool HasProperty(string name) { return name != null && _colors.ContainsKey(name); }

        /// <summary>Float properties are not kept: nothing reads them back.</summary>
        public void SetFloat(string name, float value) { }

        /// <summary>Readies the pass for GL drawing; nothing is drawn.</summary>
        public bool SetPass(int pass) { return true; }

        public Color GetColor(string name)
        {
            Color value;
            return name != null && _colors.TryGetValue(name, out value) ? value : new Color(0f, 0f, 0f, 0f);
        }

        public void SetColor(string name, Color value) { _colors[name] = value; }
    }
}
