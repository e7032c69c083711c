/*
 * Drives a drawing scenario with simulated touches and frames, then checks the paint, the saved
 * images, the scenario variables and the camera. Scene resets the engine and creates the camera,
 * the touch input and the marker settings that the static field shares. Zone places named drawable
 * zones that scenario lines address as @Name. Drag feeds a touch across twelve frames, At maps
 * world points to screen pixels through the main camera, and SavedPixel reads a zone's image back
 * from the save folder.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Beldero.Utils;
using UnityEngine;
using Xunit;

/// <summary>
/// The drawing: a character scenario's draw sections coloured by dragging a finger, on a 1024x768 screen
/// (76.8 px a unit). Each section is a blank 64x64 ellipse zone of 2x2 units.
/// </summary>
public class DrawingTests
{
    static ContourAnalyzisSettings settings;

    /// <summary>A new scene; with keepData, the next start of the game on the same device.</summary>
    static void Scene(bool keepData = false)
    {
        // The folder is read before Engine.Fresh points it at a new empty one, so restoring it
        // lets keepData reuse the files the previous scene wrote.
        string data = Application.persistentDataPath;
        Engine.Fresh();
        if (keepData) Application.persistentDataPath = data;
        ScenarioPlayer.global_vars.Clear();
        // The MainCamera tag makes this Camera.main, which At and the camera assertions rely on;
        // at z -10 it looks at the zones on z 0.
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.transform.position = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>();
        cam.AddComponent<SuperCam2>();
        new GameObject("InputMT").AddComponent<InputMT>();
        settings = new GameObject("Settings").AddComponent<ContourAnalyzisSettings>();
        settings.MarkerColor = new Color32(255, 0, 0, 255);
    }

    static ContourDrawable Zone(string name, float x, bool nextOnComplete = true)
    {
        var go = new GameObject(name);
        go.transform.position = new Vector3(x, 0, 0);
        var zone = go.AddComponent<ContourDrawable>();
        zone.NextOnComplete = nextOnComplete;
        return zone;
    }

    /// <summary>
    /// The result depends on where the camera is at the moment of the call, so points must be taken
    /// after the camera has settled on a section.
    /// </summary>
    static Vector2 At(float x, float y) { return Camera.main.WorldToScreenPoint(new Vector3(x, y, 0)); }

    /// <summary>
    /// One press frame, ten move frames each a tenth of the way (i = 10 lands exactly on to), then
    /// one release frame.
    /// </summary>
    static void Drag(Vector2 from, Vector2 to)
    {
        Input.SetTouch(0, from);
        EngineLoop.Frame();
        for (int i = 1; i <= 10; i++)
        {
            Input.SetTouch(0, Vector2.Lerp(from, to, i / 10f));
            EngineLoop.Frame();
        }
        Input.ReleaseTouch(0);
        EngineLoop.Frame();
    }

    /// <summary>Five strokes across a zone centred at x: with the brush of "draw 2" they cover it.</summary>
    static void ColourZone(float x)
    {
        // Rows 0.4 units apart, each stroke running 0.2 units past both sides of the 2-unit zone,
        // so no edge is left bare.
        foreach (float y in new[] { -0.8f, -0.4f, 0f, 0.4f, 0.8f })
            Drag(At(x - 1.2f, y), At(x + 1.2f, y));
    }

    static Color32 SavedPixel(ContourDrawable zone, bool temporary, int x, int y)
    {
        // Single() fails unless exactly one file matches; temporary picks the in-progress .tmp.png
        // instead of the final .png.
        string file = Directory.GetFiles(ContourDrawable.SaveFolder, zone.name + (temporary ? ".tmp.png" : ".png")).Single();
        var tex = new Texture2D(1, 1);
        Assert.True(tex.LoadImage(File.ReadAllBytes(file)));
        return tex.GetPixel(x, y);
    }

    /// <summary>
    /// Each section gets a 0.3 s camera focus before its draw step; enddraw 3 is what sets
    /// [endpers] to 3 in the save test.
    /// </summary>
    const string TwoSections = @"
focuson time=0.3 @Sec1
draw 2 2 @Sec1
focuson time=0.3 @Sec2
draw 2 2 @Sec2
enddraw 3
[done] := 1
";

    /// <summary>The two sections' scenario, started and run until the first section has faded in.</summary>
    static ContourDrawable[] Started(string scenario = TwoSections)
    {
        Scene();
        ContourDrawable sec1 = Zone("Sec1", -4), sec2 = Zone("Sec2", 4);
        Scenario.Play(scenario, sec1.gameObject, sec2.gameObject);
        EngineLoop.RunSeconds(1f);
        return new[] { sec1, sec2 };
    }

    [Fact]
    public void DraggingWithRedColoursTheSectionWhichIsAcceptedAndTheCameraMovesToTheNext()
    {
        ContourDrawable[] secs = Started();
        ContourDrawable sec1 = secs[0], sec2 = secs[1];
        Assert.True(sec1.DrawingEnabled);
        Assert.Equal(-4f, Camera.main.transform.position.x, 1);

        // One stroke along the middle paints only the centre band: completeness lands between 0.2
        // and 0.8, pixel (32, 32) is red and (32, 60) near the top stays transparent.
        Drag(At(-5.2f, 0), At(-2.8f, 0));
        float part = sec1.Completeness;
        Assert.InRange(part, 0.2f, 0.8f);
        Assert.Equal(new Color32(255, 0, 0, 255), SavedPixel(sec1, true, 32, 32));
        Assert.Equal(0, SavedPixel(sec1, true, 32, 60).a);

        // Reaching completeness 1 does not hand over at once: Sec2 becomes drawable only during
        // the next two seconds, as the camera moves to x 4.
        ColourZone(-4);
        Assert.Equal(1f, sec1.Completeness);
        Assert.False(sec2.DrawingEnabled);
        EngineLoop.RunSeconds(2f);
        Assert.False(sec1.DrawingEnabled);
        Assert.True(sec2.DrawingEnabled);
        Assert.Equal(4f, Camera.main.transform.position.x, 1);
    }

    [Fact]
    public void TheEraserTakesThePaintAway()
    {
        ContourDrawable sec1 = Started()[0];
        Drag(At(-5.2f, 0), At(-2.8f, 0));
        float painted = sec1.Completeness;

        // With MarkerIsEraser set, the same stroke returns the pixels to alpha 0 and completeness
        // to exactly 0.
        settings.MarkerIsEraser = true;
        Drag(At(-5.2f, 0), At(-2.8f, 0));
        Assert.Equal(0f, sec1.Completeness);
        Assert.True(painted > 0f);
        Assert.Equal(0, SavedPixel(sec1, true, 32, 32).a);
    }

    [Fact]
    public void EndDrawRecordsTheCharacterAndKeepsThePaintingWhichLoadtexBringsBackOnTheNextStart()
    {
        ContourDrawable[] secs = Started();
        ColourZone(-4);
        EngineLoop.RunSeconds(2.5f);
        ColourZone(4);
        // Before enddraw both sections exist only as temporary files; afterwards none are left and
        // Sec2's final .png holds the paint.
        Assert.Equal(2, Directory.GetFiles(ContourDrawable.SaveFolder, "*.tmp.png").Length);
        EngineLoop.RunSeconds(2.5f);
        Assert.Equal("1", Scenario.Var("[done]"));
        Assert.Equal("3", Scenario.Var("[endpers]"));
        Assert.Equal(3, PlayerPrefs.GetInt("[endpers]"));
        Assert.Empty(Directory.GetFiles(ContourDrawable.SaveFolder, "*.tmp.png"));
        Assert.Equal(new Color32(255, 0, 0, 255), SavedPixel(secs[1], false, 32, 32));

        Scene(keepData: true);
        ContourDrawable sec1 = Zone("Sec1", -4), sec2 = Zone("Sec2", 4);
        // loadtex sets [loaded] to 1 when a saved image exists, so the draw step finds Sec1
        // complete and moves on to [after] without enabling drawing.
        Scenario.Play(@"
loadtex children=0 var=loaded @Sec1
draw @Sec1
[after] := 1
", sec1.gameObject);
        EngineLoop.RunSeconds(0.1f);
        Assert.Equal("3", Scenario.Var("[endpers]"));
        Assert.Equal("1", Scenario.Var("[loaded]"));
        Assert.True(sec1.LoadedUserData);
        Assert.Equal(1f, sec1.Completeness);
        Assert.Equal("1", Scenario.Var("[after]"));
        Assert.False(sec1.DrawingEnabled);

        // The gallery's clear menu deletes the folder: nothing is loaded after.
        Directory.Delete(ContourDrawable.SaveFolder, true);
        Scenario.Play("loadtex var=loaded @Sec2", sec2.gameObject);
        EngineLoop.RunSeconds(0.1f);
        Assert.Equal("0", Scenario.Var("[loaded]"));
    }

    [Fact]
    public void DrawSetsTheMarkerInRgbThenShiftsItInHsv()
    {
        Scene();
        ContourDrawable sec1 = Zone("Sec1", -4);
        // RGB gives half-transparent red; H+=0.33333 turns the hue a third of the way to green and
        // V+=-0.5 halves the value, giving (0, 128, 0, 128).
        Scenario.Play("draw begin R=1 G=0 B=0 A=0.5 H+=0.33333 V+=-0.5 @Sec1", sec1.gameObject);
        EngineLoop.Frame();
        Assert.Equal(new Color32(0, 128, 0, 128), settings.MarkerColor);
        Assert.True(sec1.DrawingEnabled);
    }

    [Fact]
    public void BegunAndAutoSectionsPutTheMarkerScaleBackAndLeaveNothingForNext()
    {
        Scene();
        ContourDrawable sec1 = Zone("Sec1", -4), sec2 = Zone("Sec2", 4);
        // Each section is begun, then closed with end or auto; afterwards the marker scale is back
        // to 1 and the draw stage has no next sequence.
        Scenario.Play(@"
draw 2 2 begin @Sec1
draw 3 3 begin @Sec2
draw end @Sec1
draw auto @Sec2
", sec1.gameObject, sec2.gameObject);
        EngineLoop.Frame();
        Assert.Equal(1f, settings.MarkerScale);
        ScenarioStages.Stage_Draw.NextSequence();
        Assert.False(ScenarioStages.Stage_Draw.NextIsPossible);
    }

    [Fact]
    public void AnUnfinishedPaintingIsDroppedByClearTmpSaves()
    {
        ContourDrawable sec1 = Started()[0];
        Drag(At(-5.2f, 0), At(-2.8f, 0));
        // Dropping the temporary image empties the save folder and stops drawing on the section.
        Scenario.Play("clear_tmp_saves");
        EngineLoop.Frame();
        Assert.Empty(Directory.GetFiles(ContourDrawable.SaveFolder));
        Assert.False(sec1.DrawingEnabled);
    }
}

public class CameraAndMeshTests
{
    [Fact]
    public void AbsolutelyFliesTheCameraAndFocusonOnlyRunsOnItsScreenSize()
    {
        Engine.Fresh();
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.transform.position = new Vector3(0, 0, -10);
        cam.AddComponent<Camera>();
        var box = new GameObject("Box");
        box.transform.position = new Vector3(6, 1, 0);
        // The timings hold only if focuson_s is skipped on this screen: absolutely runs from 0 to
        // 0.5 s, so [flown] is unset at 0.3 s and set at 0.6 s, and focuson_b starts at 1.0 s and
        // reaches the box by 1.4 s.
        Scenario.Play(@"
focuson_s time=0.2 @Box
[small] := 1
absolutely size=3 x=2 y=-1 time=0.5
[flown] := 1
wait 0.5
focuson_b time=0.2 @Box
", box);
        EngineLoop.RunSeconds(0.3f);
        Assert.Equal("1", Scenario.Var("[small]"));
        Assert.Null(Scenario.Var("[flown]"));
        EngineLoop.RunSeconds(0.3f);
        Assert.Equal("1", Scenario.Var("[flown]"));
        Assert.Equal(3f, Camera.main.orthographicSize, 2);
        Assert.Equal(new Vector3(2, -1, -10), Camera.main.transform.position);
        EngineLoop.RunSeconds(0.8f);
        Assert.Equal(new Vector3(6, 1, -10), Camera.main.transform.position);
    }

    [Fact]
    public void ATallPortraitScreenGrowsTheUISizeAndAWideOneKeepsTheTopEdgeWhileTheCameraAnimates()
    {
        Engine.Fresh();
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.AddComponent<Camera>();
        // Screen is shared state, so finally restores the 1024x768 size and aspect the other tests
        // assume.
        Screen.width = 512;
        Screen.height = 1024;
        try
        {
            MgCommonUtils.ResetAspect();
            Assert.Equal(1152f, MgCommonUtils.CalcCamSizeToUIView(Camera.main), 2);
            Screen.width = 1600;
            Screen.height = 768;
            var anim = cam.AddComponent<Animation>();
            anim.clip = new AnimationClip { name = "Fly", length = 1f };
            anim.Play();
            // With the wide screen and an animation playing on the camera, the bottom edge stays
            // at -5 while the top edge grows past 5.2.
            cam.AddComponent<Camera_FixIPhoneX>();
            EngineLoop.RunSeconds(0.1f);
            Camera main = Camera.main;
            Assert.Equal(-5f, main.transform.position.y - main.orthographicSize, 3);
            Assert.True(main.transform.position.y + main.orthographicSize > 5.2f);
        }
        finally { Screen.width = 1024; Screen.height = 768; MgCommonUtils.ResetAspect(); }
    }

    [Fact]
    public void TriSerializerReadsBackMoreThan32767TrianglesAndRefusesMoreThan65535()
    {
        // A strip of n triangles on n + 2 vertices, numbered out of order so the edge table hashes well.
        System.Func<int, int[]> strip = n => Enumerable.Range(0, n).SelectMany(i => i % 2 == 0 ? new[] { i, i + 1, i + 2 } : new[] { i + 1, i, i + 2 })
            .Select(v => (int)(v * 2654435761L % (n + 2))).ToArray();
        Vector3[] newVerts;
        byte[] bytes;
        // 40000 triangles is over 32767 but under 65535; the modulo keeps every index inside the
        // 40002-vertex array.
        int[] tris = strip(40000);
        TriSerializer.TrisToBytes(new Vector3[40002], tris, out newVerts, out bytes);
        int at = 0;
        // Read advances at past the block it consumes; ending at bytes.Length shows the buffer
        // held exactly one block.
        int[] read = TriSerializer.Read(bytes, ref at);

        Assert.Equal(tris.Length, read.Length);
        Assert.Equal(bytes.Length, at);
        Assert.Throws<System.NotSupportedException>(() => TriSerializer.TrisToBytes(new Vector3[70002], strip(70000), out newVerts, out bytes));
    }
}
