using System.IO;
using UnityEngine;

namespace Beldero.Utils
{
    /// <summary>
    /// A zone of a picture that the child colours. Its template is the shape of the zone: the sprite of its
    /// SpriteRenderer, or (where the art is missing) a blank ellipse of Width x Height pixels. While drawing is
    /// enabled and the zone has faded in, the held pointer (MouseEmulator) paints the marker's colour (or erases)
    /// into a canvas texture along its path, shown on a "Canvas" child in front. Completeness is the painted share
    /// of the template over ContourAnalyzisSettings.SufficientCompleteness; the zone is complete once that passes
    /// RequiredCompleteness and stays there DelayBeforeAccept seconds. A stroke's painting is saved as a
    /// temporary PNG under persistentDataPath/SavedTextures, made final by TemporarySaves_MakeFinal.
    /// </summary>
    public class ContourDrawable : MonoBehaviour
    {
        const string TemporarySuffix = ".tmp.png";

        public int Width = 64;
        public int Height = 64;
        public float PixelsPerUnit = 32f;
        /// <summary>The camera's half height while this zone is coloured, in canvas pixels.</summary>
        public float CameraSize = 48f;
        /// <summary>Where the camera looks while this zone is coloured, from the zone's position.</summary>
        public Vector3 CameraDiff;
        /// <summary>The drawing moves to the next section on its own once this zone is complete.</summary>
        public bool NextOnComplete = true;

        Texture2D template, canvas;
        CanvasPainter painter;
        int templatePixels;
        bool undrawable, stroking, measured = true, drawingEnabled;
        Vector2 lastPoint;
        float painted, completeSince = -1f;
        int fadeDirection;

        public static string SaveFolder { get { return Path.Combine(Application.persistentDataPath, "SavedTextures"); } }

        /// <summary>The temporary saves become the kept paintings.</summary>
        public static void TemporarySaves_MakeFinal()
        {
            if (!Directory.Exists(SaveFolder)) return;
            foreach (string tmp in Directory.GetFiles(SaveFolder, "*" + TemporarySuffix))
                File.Move(tmp, tmp.Substring(0, tmp.Length - TemporarySuffix.Length) + ".png", true);
        }

        /// <summary>The temporary saves are dropped; the kept paintings stay.</summary>
        public static void TemporarySaves_Clear()
        {
            if (!Directory.Exists(SaveFolder)) return;
            foreach (string tmp in Directory.GetFiles(SaveFolder, "*" + TemporarySuffix))
                File.Delete(tmp);
        }

        string SavePath(bool temporary)
        {
            return Path.Combine(SaveFolder, transform.HierarchyPath().Replace('/', '_') + (temporary ? TemporarySuffix : ".png"));
        }

        /// <summary>The template, the canvas and the canvas's renderer, made on first use.</summary>
        void Prepare()
        {
            if (canvas != null) return;
            var shape = GetComponent<SpriteRenderer>();
            if (shape == null || shape.sprite == null)
            {
                var blank = new Texture2D(Width, Height);
                for (int y = 0; y < Height; y++)
                    for (int x = 0; x < Width; x++)
                    {
                        float dx = (x + 0.5f) / Width * 2f - 1f, dy = (y + 0.5f) / Height * 2f - 1f;
                        if (dx * dx + dy * dy <= 1f) blank.SetPixel(x, y, Color.white);
                    }
                if (shape == null) shape = gameObject.AddComponent<SpriteRenderer>();
                shape.sprite = Sprite.Create(blank, new Rect(0, 0, Width, Height), new Vector2(0.5f, 0.5f), PixelsPerUnit);
            }
            template = shape.sprite.texture;
            PixelsPerUnit = shape.sprite.pixelsPerUnit;
            canvas = new Texture2D(template.width, template.height);
            painter = new CanvasPainter(canvas, template);
            templatePixels = painter.TemplatePixels();
            var view = new GameObject("Canvas");
            view.transform.SetParent(transform, false);
            view.transform.localPosition = new Vector3(0f, 0f, -0.01f);
            view.AddComponent<SpriteRenderer>().sprite = Sprite.Create(canvas, shape.sprite.rect,
                new Vector2(shape.sprite.pivot.x / shape.sprite.rect.width, shape.sprite.pivot.y / shape.sprite.rect.height), PixelsPerUnit);
        }

        public bool HasTemplate { get { Prepare(); return templatePixels > 0; } }
        public bool HasMesh { get { return HasTemplate; } }
        public bool LoadedUserData { get; private set; }
        public bool UserPaintingExists { get { return File.Exists(SavePath(false)); } }

        /// <summary>The zone's box in its object's space.</summary>
        public Bounds DrawingZoneBounds { get { Prepare(); return GetComponent<SpriteRenderer>().sprite.bounds; } }
        /// <summary>World units of a canvas pixel.</summary>
        public float PixelSize { get { Prepare(); return transform.lossyScale.y / PixelsPerUnit; } }

        /// <summary>0..1: the painted share of the template over the sufficient share.</summary>
        public float Completeness
        {
            get
            {
                var settings = ContourAnalyzisSettings.Instance;
                float sufficient = settings == null ? 1f : settings.SufficientCompleteness;
                return Mathf.Clamp01(sufficient > 0f ? painted / sufficient : 1f);
            }
        }

        public bool CompletenessIsCalculated { get { return measured; } }

        public bool IsComplete
        {
            get
            {
                var settings = ContourAnalyzisSettings.Instance;
                return completeSince >= 0f && settings != null && Time.time - completeSince >= settings.DelayBeforeAccept;
            }
        }

        /// <summary>0 hidden .. 1 shown: the zone fades in while drawing is enabled, out after.</summary>
        public float FadeAlpha { get; private set; }
        /// <summary>The way the zone leaves: 1 on to the next section, -1 back to the previous, 0 at the end.</summary>
        public int FadeDirection { set { fadeDirection = value; } }
        /// <summary>Still on show (not made undrawable and not faded out).</summary>
        public bool IsLiving { get { return !undrawable && FadeAlpha > 0f; } }

        public bool DrawingEnabled
        {
            get { return drawingEnabled; }
            set
            {
                if (value) undrawable = false;
                else if (drawingEnabled) EndStroke();
                drawingEnabled = value;
            }
        }

        /// <summary>The brush sizes are for a zone 64 pixels across; when set, they are taken as they are.</summary>
        public bool IgnoreContourRadius { private get; set; }
        /// <summary>Whether the object's Looker was on before the drawing switched it off.</summary>
        public bool LookerStateSave { get; set; }

        void Update()
        {
            var settings = ContourAnalyzisSettings.Instance;
            if (settings == null || undrawable) return;
            Prepare();
            float fade = settings.ZoneFadeDuration <= 0f ? 1f : Time.deltaTime / settings.ZoneFadeDuration;
            FadeAlpha = drawingEnabled ? Mathf.Min(FadeAlpha + fade, 1f) : Mathf.Max(FadeAlpha - fade, 0f);

            // A stroke does not start on a GUI widget: a press there selects the widget.
            var mouse = MouseEmulator.Instance;
            var gui = SpriteGUIController.Instance;
            if (drawingEnabled && FadeAlpha >= 1f && mouse.GetButton(MouseButton.Left) && Camera.main != null && (stroking || gui == null || gui.WidgetUnderMouse == null))
            {
                Vector3 local = transform.InverseTransformPoint(Camera.main.ScreenToWorldPoint(mouse.Position));
                Bounds zone = DrawingZoneBounds;
                Vector2 point = new Vector2((local.x - zone.min.x) / zone.size.x * canvas.width, (local.y - zone.min.y) / zone.size.y * canvas.height);
                float radius = settings.BrushRadius * (IgnoreContourRadius ? 1f : Mathf.Max(canvas.width, canvas.height) / 64f);
                painter.Stroke(stroking ? lastPoint : point, point, radius, settings.MarkerColor, settings.PaintMode, settings.MarkerIsEraser);
                lastPoint = point;
                stroking = true;
                measured = false;
                if (settings.NonstopCompletenessCalculations) Measure();
            }
            else
                EndStroke();

            float required = settings.RequiredCompleteness;
            if (Completeness < required) completeSince = -1f;
            else if (completeSince < 0f) completeSince = Time.time;
        }

        void EndStroke()
        {
            if (!stroking) return;
            stroking = false;
            Measure();
            SaveTemporary();
        }

        void Measure()
        {
            painted = painter.PaintedShare();
            measured = true;
        }

        void SaveTemporary()
        {
            Directory.CreateDirectory(SaveFolder);
            File.WriteAllBytes(SavePath(true), canvas.EncodeToPNG());
        }

        /// <summary>Colours the whole zone with the marker's colour.</summary>
        public void AutoWin()
        {
            Prepare();
            var settings = ContourAnalyzisSettings.Instance;
            painter.Fill(settings.MarkerColor);
            Measure();
            SaveTemporary();
        }

        /// <summary>A clean canvas; the saved paintings stay.</summary>
        public void ResetDrawable()
        {
            Prepare();
            canvas.Reinitialize(template.width, template.height);
            stroking = false;
            LoadedUserData = false;
            Measure();
            completeSince = -1f;
        }

        /// <summary>The zone takes no more paint and is hidden until drawing is enabled again.</summary>
        public void MakeUndrawable()
        {
            DrawingEnabled = false;
            undrawable = true;
            FadeAlpha = 0f;
        }

        /// <summary>The kept painting, where there is one, into the canvas.</summary>
        public void ForceLoadUserPainting()
        {
            Prepare();
            if (!UserPaintingExists) return;
            canvas.LoadImage(File.ReadAllBytes(SavePath(false)));
            LoadedUserData = true;
            Measure();
        }
    }
}
