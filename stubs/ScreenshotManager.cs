// Stand-in for the Android screenshot plug-in's ScreenshotManager: takes a picture of the screen and saves it to
// the device's gallery album. Here the picture is what this engine stand-in can draw: the enabled sprites, as
// the main camera sees them, over the camera's background colour; it is saved as
// persistentDataPath/<album>/<file>.png.
using System;
using System.IO;
using System.Linq;
using UnityEngine;

public class ScreenshotManager : MonoBehaviour
{
    public static event Action<Texture2D> OnScreenshotTaken;

    public static void SaveScreenshot(string fileName, string albumName)
    {
        Texture2D shot = Capture();
        string folder = Path.Combine(Application.persistentDataPath, albumName);
        Directory.CreateDirectory(folder);
        File.WriteAllBytes(Path.Combine(folder, fileName + ".png"), shot.EncodeToPNG());
        Debug.Log("ScreenshotManager: saved " + albumName + "/" + fileName + ".png");
        if (OnScreenshotTaken != null) OnScreenshotTaken(shot);
    }

    /// <summary>The sprites from the farthest to the nearest, each pixel of the screen sampled from their textures.</summary>
    static Texture2D Capture()
    {
        Camera cam = Camera.main;
        var shot = new Texture2D(Screen.width, Screen.height);
        Color back = cam.backgroundColor;
        back.a = 1f;
        for (int y = 0; y < shot.height; y++)
            for (int x = 0; x < shot.width; x++)
                shot.SetPixel(x, y, back);
        var sprites = FindObjectsOfType<SpriteRenderer>()
            .Where(r => r.enabled && r.sprite != null && r.sprite.texture != null)
            .OrderByDescending(r => r.transform.position.z);
        foreach (SpriteRenderer r in sprites)
        {
            Bounds b = r.bounds;
            Vector3 min = cam.WorldToScreenPoint(b.min), max = cam.WorldToScreenPoint(b.max);
            Sprite s = r.sprite;
            for (int y = Mathf.Max(0, (int)min.y); y < Mathf.Min(shot.height, (int)max.y + 1); y++)
                for (int x = Mathf.Max(0, (int)min.x); x < Mathf.Min(shot.width, (int)max.x + 1); x++)
                {
                    Vector3 local = r.transform.InverseTransformPoint(cam.ScreenToWorldPoint(new Vector3(x + 0.5f, y + 0.5f, 0f)));
                    float u = local.x * s.pixelsPerUnit + s.pivot.x, v = local.y * s.pixelsPerUnit + s.pivot.y;
                    if (u < 0 || v < 0 || u >= s.rect.width || v >= s.rect.height) continue;
                    Color c = s.texture.GetPixel((int)(s.rect.x + u), (int)(s.rect.y + v)), under = shot.GetPixel(x, y);
                    float a = c.a * r.color.a;
                    shot.SetPixel(x, y, new Color(under.r + (c.r * r.color.r - under.r) * a, under.g + (c.g * r.color.g - under.g) * a,
                        under.b + (c.b * r.color.b - under.b) * a, 1f));
                }
        }
        return shot;
    }
}
