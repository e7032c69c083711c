// Stand-in for the Unity engine's Texture2D (pixels kept in memory), Sprite (a rectangle of a texture
// with a pivot and a pixels-per-unit scale) and SpriteRenderer (the sprite's box in the world). Nothing is drawn.
namespace UnityEngine
{
    public class Texture : Object
    {
        public virtual int width { get; protected set; }
        public virtual int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        Color[] _pixels;

        /// <summary>A texture of the given size, every pixel transparent black.</summary>
        public Texture2D(int width, int height)
        {
            Reinitialize(width, height);
        }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain) : this(width, height) { }

        static Texture2D _black;
        /// <summary>One shared 4x4 texture of opaque black.</summary>
        public static Texture2D blackTexture { get { return _black ?? (_black = Filled("BlackTexture", new Color(0f, 0f, 0f, 1f))); } }

        static Texture2D _white;
        /// <summary>Unity's built-in 4x4 white texture.</summary>
        public static Texture2D whiteTexture { get { return _white ?? (_white = Filled("UnityWhite", Color.white)); } }

        static Texture2D Filled(string name, Color color)
        {
            var texture = new Texture2D(4, 4) { name = name };
            for (int i = 0; i < texture._pixels.Length; i++) texture._pixels[i] = color;
            return texture;
        }

        /// <summary>The pixel at (x, y) from the bottom left; coordinates outside are clamped to the edge.</summary>
        public Color GetPixel(int x, int y) { return _pixels[Mathf.Clamp(y, 0, height - 1) * width + Mathf.Clamp(x, 0, width - 1)]; }
        public void SetPixel(int x, int y, Color color) { if (x >= 0 && x < width && y >= 0 && y < height) _pixels[y * width + x] = color; }

        /// <summary>A new size, every pixel transparent black.</summary>
        public bool Reinitialize(int width, int height)
        {
            this.width = width;
            this.height = height;
            _pixels = new Color[width * height];
            return true;
        }
    }

    public enum TextureFormat { RGBA32 = 4 }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        /// <summary>The sprite's rectangle in the texture, in pixels.</summary>
        public Rect rect { get; private set; }
        /// <summary>The pivot in pixels from the rectangle's bottom left corner.</summary>
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; }

        /// <summary>pivot is given as a fraction of the rectangle (0.5, 0.5 = its centre).</summary>
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite { texture = texture, rect = rect, pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height), pixelsPerUnit = pixelsPerUnit };
        }

        /// <summary>The sprite's box in its object's local space (the pivot at the origin).</summary>
        public Bounds bounds
        {
            get
            {
                Vector2 size = rect.size / pixelsPerUnit;
                return new Bounds((Vector3)(size * 0.5f - pivot / pixelsPerUnit), new Vector3(size.x, size.y, 0f));
            }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = Color.white;

        public override Bounds bounds { get { return sprite == null ? base.bounds : Collider.WorldBox(transform, sprite.bounds.center, sprite.bounds.size); } }
    }
}
