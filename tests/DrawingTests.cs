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

    static void Scene()
    {
        Engine.Fresh();
        ScenarioPlayer.global_vars.Clear();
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

    static Vector2 At(float x, float y) { return Camera.main.WorldToScreenPoint(new Vector3(x, y, 0)); }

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
        foreach (float y in new[] { -0.8f, -0.4f, 0f, 0.4f, 0.8f })
            Drag(At(x - 1.2f, y), At(x + 1.2f, y));
    }

    static Color32 SavedPixel(ContourDrawable zone, bool temporary, int x, int y)
    {
        string file = Directory.GetFiles(ContourDrawable.SaveFolder, zone.name + (temporary ? ".tmp.png" : ".png")).Single();
        var tex = new Texture2D(1, 1);
        Assert.True(tex.LoadImage(File.ReadAllBytes(file)));
        return tex.GetPixel(x, y);
    }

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

        Drag(At(-5.2f, 0), At(-2.8f, 0));
        float part = sec1.Completeness;
        Assert.InRange(part, 0.2f, 0.8f);
        Assert.Equal(new Color32(255, 0, 0, 255), SavedPixel(sec1, true, 32, 32));
        Assert.Equal(0, SavedPixel(sec1, true, 32, 60).a);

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

        settings.MarkerIsEraser = true;
        Drag(At(-5.2f, 0), At(-2.8f, 0));
        Assert.Equal(0f, sec1.Completeness);
        Assert.True(painted > 0f);
        Assert.Equal(0, SavedPixel(sec1, true, 32, 32).a);
    }
}
