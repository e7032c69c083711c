using UnityEngine;

namespace Beldero.Utils
{
    /// <summary>
    /// The drawing's settings and the marker's state: what the child paints with (colour or eraser, brush
    /// size), how much of a zone must be coloured and for how long before it is accepted, the zones' fade and
    /// the camera's glide between sections. The draw command scales some of them for a section and puts them
    /// back after; the GUI's colour widgets set the marker.
    /// </summary>
    [MonoBehaviourSingleton(true, false, false)]
    public class ContourAnalyzisSettings : MonoBehaviourSingleton<ContourAnalyzisSettings>
    {
        /// <summary>Completeness (0..1) at which a zone counts as coloured.</summary>
        public float RequiredCompleteness = 0.9f;
        /// <summary>The painted share of a zone's pixels that counts as all of it (completeness 1).</summary>
        public float SufficientCompleteness = 0.9f;
        public bool NonstopCompletenessCalculations = true;
        /// <summary>Seconds a zone stays complete before it is accepted.</summary>
        public float DelayBeforeAccept = 0.5f;
        /// <summary>Seconds a zone takes to fade in or out; the arrow buttons switch to the shorter one.</summary>
        public float ZoneFadeDuration = 0.5f;
        public float ZoneFadeDurationArrow = 0.25f;
        /// <summary>Seconds of the camera's glide from one section to the next.</summary>
        public float CameraRelaxationTime = 1f;
        /// <summary>How many sections back "prev" may go; below 0, any.</summary>
        public int MaxUndoSteps = -1;

        /// <summary>Brush radii in canvas pixels (for a zone 64 pixels across), chosen by the preset ids.</summary>
        public float[] BrushPresets = { 3f, 5f, 8f };
        public int MarkerBrushPresetID = 1;
        public int EraserBrushPresetID = 2;
        public float MarkerScale = 1f;
        public float EraserScale = 1f;

        public CanvasPainter.PaintModes PaintMode = CanvasPainter.PaintModes.Alpha;
        public Color32 MarkerColor = new Color32(255, 255, 255, 255);
        public bool MarkerIsEraser;

        /// <summary>The brush radius of the marker or eraser now in hand, in canvas pixels for a 64-pixel zone.</summary>
        public float BrushRadius
        {
            get
            {
                int id = MarkerIsEraser ? EraserBrushPresetID : MarkerBrushPresetID;
                return BrushPresets[Mathf.Clamp(id, 0, BrushPresets.Length - 1)] * (MarkerIsEraser ? EraserScale : MarkerScale);
            }
        }
    }
}
