// Stand-in for the Unity engine's ImageConversion: a Texture2D's pixels written to and read from PNG bytes
// (through the BigGustave PNG library).
using BigGustave;

namespace UnityEngine
{
    public static class ImageConversion
    {
        /// <summary>The texture as an RGBA PNG (the first row of the file is the texture's top row).</summary>
        public static byte[] EncodeToPNG(this Texture2D tex)
        {
            var png = PngBuilder.Create(tex.width, tex.height, true);
            for (int y = 0; y < tex.height; y++)
                for (int x = 0; x < tex.width; x++)
                {
                    Color32 c = tex.GetPixel(x, y);
                    png.SetPixel(new Pixel(c.r, c.g, c.b, c.a, false), x, tex.height - 1 - y);
                }
            return png.Save();
        }

        /// <summary>Resizes the texture to the PNG and takes its pixels; false when the bytes are not a PNG.</summary>
        public static bool LoadImage(this Texture2D tex, byte[] data)
        {
            Png png;
            try { png = Png.Open(data); }
            catch (System.Exception) { return false; }
            tex.Reinitialize(png.Width, png.Height);
            for (int y = 0; y < png.Height; y++)
                for (int x = 0; x < png.Width; x++)
                {
                    Pixel p = png.GetPixel(x, png.Height - 1 - y);
                    tex.SetPixel(x, y, new Color32(p.R, p.G, p.B, png.HasAlphaChannel ? p.A : (byte)255));
                }
            return true;
        }
    }
}
