using UnityEngine;
using Xunit;

public class ScenarioTests
{
    [Fact]
    public void FlowControl()
    {
        Engine.Fresh();
        ScenarioPlayer.global_vars.Clear();
        Scenario.Play(@"
[n] := 0
nested 3
  [n] := [n] + 1
if [n] = 3
  [eq] := yes
if [n] == 3.0
  [texteq] := yes
[c] := 0
nested 3
  [c] := [c] + 1
  <
  [never] := 1
nested -1
  [n] := [n] + 1
  if [n] >= 6
    >
nested
  nested
    ^
  [stopped] := no
[stopped] := no
");
        // A label is looked for forward, then (loop) from the top again, entering nested blocks on the way.
        Scenario.Play(@"
[t] := 0
top
[t] := [t] + 1
if [t] < 3
  goto top loop
goto skip
[skipped] := 1
skip [g] := good
");
        EngineLoop.RunSeconds(0.2f);
        Assert.Equal("6", Scenario.Var("[n]"));
        Assert.Equal("yes", Scenario.Var("[eq]"));
        Assert.Null(Scenario.Var("[texteq]"));
        Assert.Equal("3", Scenario.Var("[c]"));
        Assert.Null(Scenario.Var("[never]"));
        Assert.Null(Scenario.Var("[stopped]"));
        Assert.Equal("3", Scenario.Var("[t]"));
        Assert.Null(Scenario.Var("[skipped]"));
        Assert.Equal("good", Scenario.Var("[g]"));
    }

    [Fact]
    public void VariablesGlobalLocalObjectAndArithmetic()
    {
        Engine.Fresh();
        ScenarioPlayer.global_vars.Clear();
        var dog = new GameObject("Dog");
        new GameObject("Head").transform.parent = dog.transform;
        ScenarioPlayer.global_vars["[choose]"] = "2";
        Scenario.Play(@"
[sum] := 2 + 3 * 4
[text] := Hello  World
[raw] :==Abc
[l]$ := 7
[double] := [l] * 2
if [choose] = 2
  [chosen] := 1
{head} := Head @Dog
print {head}
getparent parent {head}
", dog);
        string log = Engine.Output(() => EngineLoop.Frame());

        Assert.Equal("20", Scenario.Var("[sum]"));
        Assert.Equal("Hello  World", Scenario.Var("[text]"));
        Assert.Equal("Abc", Scenario.Var("[raw]"));
        Assert.Null(Scenario.Var("[l]"));
        Assert.Equal("14", Scenario.Var("[double]"));
        Assert.True(ScenarioPlayer.GetBoolVar("[chosen]"));
        Assert.Contains("Dog/Head", log);
        Assert.Same(dog.transform.Find("Head").gameObject, ScenarioPlayer.GetObjVar("head", null, true));
        Assert.Same(dog, ScenarioPlayer.global_obj_vars["{parent}"]);
    }

    [Fact]
    public void MacrosTakeArgumentsDefaultsAndTheCallersObject()
    {
        Engine.Fresh();
        var dog = new GameObject("Dog");
        Scenario.Play(@"
[said] :=
macro greet [who] [times]=1
  [said] := [said] [who]x[times]
  setactive 0 {}
greet Tom
greet Ann 3 @Dog
", dog);
        EngineLoop.Frame();

        Assert.Equal("Tomx1 Annx3", Scenario.Var("[said]"));
        Assert.False(dog.activeSelf);
    }

    [Fact]
    public void ThreadsRunAlongsideAndPauseWithThePlayer()
    {
        Engine.Fresh();
        ScenarioPlayer.global_vars.Clear();
        ScenarioPlayer player = Scenario.Play(@"
nested thread=side
  [side] := 1
  wait 1
  [side] := 2
[main] := 1
");
        EngineLoop.Frame();
        Assert.Equal("1", Scenario.Var("[side]"));
        Assert.Equal("1", Scenario.Var("[main]"));
        Assert.Single(player.threads);

        player.enabled = false;
        EngineLoop.RunSeconds(2f);
        Assert.Equal("1", Scenario.Var("[side]"));
        player.enabled = true;
        EngineLoop.RunSeconds(1.1f);
        Assert.Equal("2", Scenario.Var("[side]"));
        Assert.Empty(player.threads);
    }

    class Barker : MonoBehaviour { public string heard; void Bark(string s) { heard = s; } }

    [Fact]
    public void ObjectCommands()
    {
        Engine.Fresh();
        var dog = new GameObject("Dog");
        var barker = dog.AddComponent<Barker>();
        var look = dog.AddComponent<Renderer>();
        new GameObject("Tail").transform.parent = dog.transform;
        var ball = new GameObject("Ball");
        var bone = new GameObject("Bone");
        bone.transform.position = new Vector3(3, 0, 0);
        var group = new GameObject("Group").AddComponent<GameObjectGroup>();
        var inUI = new GameObject("A") { layer = 5 };
        var inDefault = new GameObject("B");
        inUI.transform.parent = group.transform;
        inDefault.transform.parent = group.transform;
        Scenario.Play(@"
hide @Dog
send Bark woof @Dog
parent @Dog
  @Ball
clone PN @Ball
  {copy} := @Bone
destroy Tail @Dog
components_add UnityEngine.AudioListener @Ball
components_disable AudioListener @Ball
filter layers=UI @Group
setactive 0 @Group
", dog, ball, bone, group);
        EngineLoop.Frame();

        Assert.False(barker.enabled);
        Assert.False(look.enabled);
        Assert.Equal("woof", barker.heard);
        Assert.Same(dog.transform, ball.transform.parent);
        Assert.Null(dog.transform.Find("Tail"));
        var copy = (GameObject)ScenarioPlayer.global_obj_vars["{copy}"];
        Assert.True(bone == null && copy.name == "Bone" && copy.transform.position == new Vector3(3, 0, 0));
        Assert.False(ball.GetComponent<AudioListener>().enabled);
        Assert.False(inUI.activeSelf);
        Assert.True(inDefault.activeSelf);
        Assert.True(group.gameObject.activeSelf);
    }
}
