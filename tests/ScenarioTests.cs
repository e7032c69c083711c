/*
 * Runs scenario scripts through Scenario.Play, which parses indented text into entries and
 * attaches a ScenarioPlayer that starts on the next frame. Results are read back from the static
 * ScenarioPlayer.global_vars and global_obj_vars, so most tests clear them after Engine.Fresh.
 * Each test advances a set number of frames or seconds, then checks variables, objects, sounds or
 * engine settings left behind by commands such as flow control, macros, threads, animation and
 * audio. Messenger listeners added by a test are removed again, and static switches the scenario
 * turns on are turned back off, so they do not carry into later tests.
 */
using Beldero.Utils;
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
[q] := ""quoted""
[bc] := 1 (a comment)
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
").UseBracketComments = true;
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
        // Both players run in the same 0.2 s and write to the same global_vars. Their variable
        // names do not overlap, so the order in which the two run does not matter.
        EngineLoop.RunSeconds(0.2f);
        Assert.Null(Scenario.Var("[q]"));
        // UseBracketComments is set on the returned player before its first frame, so "(a
        // comment)" is dropped and [bc] holds just 1.
        Assert.Equal("1", Scenario.Var("[bc]"));
        // The nested 3 block brings [n] to 3. nested -1 then repeats without a count, adding 1 per
        // pass, until [n] >= 6 reaches >, which leaves the loop: 3, then 4, 5, 6.
        Assert.Equal("6", Scenario.Var("[n]"));
        Assert.Equal("yes", Scenario.Var("[eq]"));
        // With [n] at 3, = finds it equal to 3, but == does not find it equal to 3.0, so only [eq]
        // is set.
        Assert.Null(Scenario.Var("[texteq]"));
        // < ends the current pass of its block early: [c] counts all three passes, while the line
        // after < never runs.
        Assert.Equal("3", Scenario.Var("[c]"));
        Assert.Null(Scenario.Var("[never]"));
        // ^ inside the inner block stops the player: neither the enclosing block's assignment nor
        // the top-level one after it runs.
        Assert.Null(Scenario.Var("[stopped]"));
        // [t] goes 1, 2, 3: two jumps back to top, then the if fails at 3 and goto skip follows.
        Assert.Equal("3", Scenario.Var("[t]"));
        // goto skip passes over [skipped]. A label may share its line with a command, which runs
        // when the jump lands there.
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
        // [choose] is preset before Play, so the if inside the scenario compares a value it never
        // assigned itself.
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

        // Arithmetic runs left to right without precedence: (2 + 3) * 4 = 20, not 14.
        Assert.Equal("20", Scenario.Var("[sum]"));
        // The double space survives, so the text after := is stored as written.
        Assert.Equal("Hello  World", Scenario.Var("[text]"));
        // :== stores the rest of the line as is, here Abc.
        Assert.Equal("Abc", Scenario.Var("[raw]"));
        // [l]$ is local to the player and never reaches global_vars, yet [double] still reads it:
        // 7 * 2 = 14.
        Assert.Null(Scenario.Var("[l]"));
        Assert.Equal("14", Scenario.Var("[double]"));
        Assert.True(ScenarioPlayer.GetBoolVar("[chosen]"));
        // {head} := Head @Dog finds the child named Head under the attached Dog, and print logs it
        // by its path.
        Assert.Contains("Dog/Head", log);
        Assert.Same(dog.transform.Find("Head").gameObject, ScenarioPlayer.GetObjVar("head", null, true));
        // getparent stores Dog, the parent of {head}, under {parent} among the global object
        // variables.
        Assert.Same(dog, ScenarioPlayer.global_obj_vars["{parent}"]);
    }

    [Fact]
    public void MacrosTakeArgumentsDefaultsAndTheCallersObject()
    {
        Engine.Fresh();
        var dog = new GameObject("Dog");
        // The first line sets [said] to nothing, so the macro's appends begin from an empty value.
        Scenario.Play(@"
[said] :=
macro greet [who] [times]=1
  [said] := [said] [who]x[times]
  setactive 0 {}
greet Tom
greet Ann 3 @Dog
", dog);
        EngineLoop.Frame();

        // greet Tom takes the default [times]=1 and gives Tomx1. greet Ann 3 gives Annx3, and the
        // two calls' results are joined by a space.
        Assert.Equal("Tomx1 Annx3", Scenario.Var("[said]"));
        // {} in the macro body refers to the object attached to the calling line, so the second
        // call deactivates Dog.
        Assert.False(dog.activeSelf);
    }

    [Fact]
    public void ThreadsRunAlongsideAndPauseWithThePlayer()
    {
        Engine.Fresh();
        ScenarioPlayer.global_vars.Clear();
        // nested thread=side runs its block as a separate thread, so [main] is set in the same
        // first frame while the thread waits.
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
        // The waiting thread is the only one listed.
        Assert.Single(player.threads);

        // Disabling the player pauses its threads as well: 2 s pass and [side] stays 1.
        player.enabled = false;
        EngineLoop.RunSeconds(2f);
        Assert.Equal("1", Scenario.Var("[side]"));
        player.enabled = true;
        // Once re-enabled, the rest of wait 1 runs out within 1.1 s; the finished thread then
        // leaves the list.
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
        // All the commands act within one frame. hide turns off Dog's behaviours and its renderer,
        // and send calls the private Bark with woof. The @Ball line under parent becomes Dog's
        // child.
        EngineLoop.Frame();

        Assert.False(barker.enabled);
        Assert.False(look.enabled);
        Assert.Equal("woof", barker.heard);
        Assert.Same(dog.transform, ball.transform.parent);
        Assert.Null(dog.transform.Find("Tail"));
        // After the clone line, Bone itself is destroyed and {copy} holds an object named Bone at
        // Bone's former position (3, 0, 0).
        var copy = (GameObject)ScenarioPlayer.global_obj_vars["{copy}"];
        Assert.True(bone == null && copy.name == "Bone" && copy.transform.position == new Vector3(3, 0, 0));
        // components_add takes the full type name, while components_disable finds the same
        // component by its short name.
        Assert.False(ball.GetComponent<AudioListener>().enabled);
        // filter layers=UI narrows the group to children on layer 5, so setactive 0 reaches A
        // only; B and the group itself stay active.
        Assert.False(inUI.activeSelf);
        Assert.True(inDefault.activeSelf);
        Assert.True(group.gameObject.activeSelf);
    }

    [Fact]
    public void ACommandOnAnAssetSkipsIt()
    {
        Engine.Fresh();
        ScenarioPlayer.global_vars.Clear();
        var beep = new AudioClip { name = "Beep", length = 1f };
        // An AudioClip is no GameObject: setactive on it is skipped without halting the player, so
        // [after] is set in the same frame.
        Scenario.Play("setactive 0 @Beep\n[after] := 1", beep);
        EngineLoop.Frame();
        Assert.Equal("1", Scenario.Var("[after]"));
    }

    [Fact]
    public void CloneWithAnimationsTakesTheTargetsAnimatorController()
    {
        Engine.Fresh();
        var puppet = new GameObject("Puppet");
        var spot = new GameObject("Spot");
        var controller = new RuntimeAnimatorController();
        spot.AddComponent<Animator>().runtimeAnimatorController = controller;
        // The A form of clone gives the copy an Animator carrying Spot's controller.
        Scenario.Play("clone A @Puppet\n  {copy} := @Spot", puppet, spot);
        EngineLoop.Frame();
        var copy = (GameObject)ScenarioPlayer.global_obj_vars["{copy}"];
        Assert.Same(controller, copy.GetComponent<Animator>().runtimeAnimatorController);
    }

    /// <summary>
    /// The Dog sits at local (1, 0, 0) under DogRoot and has two 2 s clips, Jump and Jump_ipad, so
    /// animdev has a device variant to pick.
    /// </summary>
    static GameObject Dog()
    {
        var cam = new GameObject("Main Camera") { tag = "MainCamera" };
        cam.AddComponent<Camera>();
        var root = new GameObject("DogRoot");
        var dog = new GameObject("Dog");
        dog.transform.parent = root.transform;
        dog.transform.localPosition = new Vector3(1, 0, 0);
        var animation = dog.AddComponent<Animation>();
        animation.AddClip(new AnimationClip { name = "Jump", length = 2f }, "Jump");
        animation.AddClip(new AnimationClip { name = "Jump_ipad", length = 2f }, "Jump_ipad");
        return dog;
    }

    [Fact]
    public void AnimationBlocksForItsPassesAndSoundsAlongAtTheSameRate()
    {
        Engine.Fresh();
        ScenarioPlayer.global_vars.Clear();
        GameObject dog = Dog();
        Scenario.Play(@"
anim0p Jump @Dog
[a] := 1
animspeed 2
anim Jump L=2 @Dog
[b] := 1
anim Jump T=4 async @Dog
animdev Jump async @Dog
", dog);
        EngineLoop.Frame();
        // anim0p moves the parent to the dog's world position and zeroes the dog's local offset:
        // DogRoot goes from the origin to (1, 0, 0).
        Assert.Equal(new Vector3(1, 0, 0), dog.transform.parent.position);
        Assert.Equal(Vector3.zero, dog.transform.localPosition);
        // The 0.5 s sound is stretched over the 2 s pass.
        Assert.Equal(0.25f, Audio.FindSound("Jump").pitch, 3);

        // anim0p blocks for one 2 s pass, so [a] is still unset at 1.9 s and set by 2.1 s.
        EngineLoop.RunSeconds(1.9f);
        Assert.Null(Scenario.Var("[a]"));
        EngineLoop.RunSeconds(0.2f);
        Assert.Equal("1", Scenario.Var("[a]"));
        // animspeed 2 makes each 2 s pass last 1 s, so L=2 blocks for 2 s: unset at 3.9 s, set by
        // 4.1 s.
        EngineLoop.RunSeconds(1.8f);
        Assert.Null(Scenario.Var("[b]"));
        EngineLoop.RunSeconds(0.2f);
        Assert.Equal("1", Scenario.Var("[b]"));
        // T=4 stretches the 2 s clip over 4 s, a speed of 2 / 4 = 0.5. async lets the next line
        // start at once.
        Assert.Equal(0.5f, dog.GetComponent<Animation>()["Jump"].speed, 3);
        // The screen is 4:3, so animdev plays the _ipad clip.
        Assert.True(dog.GetComponent<Animation>().IsPlaying("Jump_ipad"));
    }

    [Fact]
    public void AnimWithNoPassCountLeftLoopsForEver()
    {
        Engine.Fresh();
        ScenarioPlayer.global_vars.Clear();
        GameObject dog = Dog();
        // L=0 leaves no pass count, so the animation loops and blocks: after 5 s [a] is still
        // unset.
        Scenario.Play("anim Jump L=0 @Dog\n[a] := 1", dog);
        EngineLoop.RunSeconds(5f);
        Assert.Null(Scenario.Var("[a]"));
        Assert.True(dog.GetComponent<Animation>().IsPlaying("Jump"));
    }

    [Fact]
    public void AnimStopWithAWrapModePlaysTheAnimation()
    {
        Engine.Fresh();
        GameObject dog = Dog();
        // stop combined with a wrap mode starts the clip playing rather than stopping it.
        Scenario.Play("anim Jump stop loop @Dog", dog);
        EngineLoop.Frame();
        Assert.True(dog.GetComponent<Animation>().IsPlaying("Jump"));
    }

    [Fact]
    public void AnimdevWithoutArgumentsEnds()
    {
        Engine.Fresh();
        // The stage is built directly with an empty entry and started with no arguments. It must
        // report finished after a single Update instead of waiting.
        ScenarioStages.Stage stage = ScenarioStages.Stage_AnimDev.Create(null, new ScenarioEntry());
        stage.Init("animdev", null);
        stage.Update();
        Assert.True(stage.is_finished);
    }

    [Fact]
    public void SoundsVoicesFadesAndVolumes()
    {
        Engine.Fresh();
        ScenarioPlayer.global_vars.Clear();
        Dog();
        var beep = new AudioClip { name = "Beep", length = 1f };
        Scenario.Play(@"
sound V=0.5 @Beep
soundvolume 0.4
voice HELLO
wait 0.1
voice HELLO
soundfade Beep 0
sound sync=1 @Beep
[synced] := 1
soundstop HELLO
mastervolume 0.8
", beep);
        EngineLoop.Frame();
        // sound V=0.5 combined with soundvolume 0.4 gives a source volume of 0.5 * 0.4 = 0.2.
        Assert.Equal(0.2f, Audio.FindSound("Beep").source.volume, 3);
        Assert.Equal(1.5f, Audio.FindSound("HELLO").length);

        // The second voice fades the first one out; a fade of no duration sets its volume at once.
        EngineLoop.RunSeconds(0.5f);
        // The second voice HELLO fades the first one out, leaving one sound in the voice group.
        Assert.Equal(1, AudioController.GetGroup(Audio.GroupName_Voice).SoundsCount);
        Assert.Equal(0f, Audio.FindSound("Beep").volume);
        // sync=1 holds the scenario while the 1 s Beep plays. Started at about 0.1 s, it ends near
        // 1.1 s, between the checks at 0.5 s and 1.3 s.
        Assert.Null(Scenario.Var("[synced]"));
        EngineLoop.RunSeconds(0.8f);
        Assert.Equal("1", Scenario.Var("[synced]"));
        Assert.Null(Audio.FindSound("HELLO"));
        Assert.Equal(0.8f, AudioListener.volume);
    }

    [Fact]
    public void SystemCommandsMessagesAndErrors()
    {
        Engine.Fresh();
        ScenarioPlayer.global_vars.Clear();
        var dog = new GameObject("Dog");
        Material made = RuntimeAssets.MarkGC(new Material());
        string heard = null;
        Object poked = null;
        int ended = 0;
        Callback<string, string> ping = (a, b) => heard = a + b;
        Callback<string, Object> poke = (a, o) => poked = o;
        Callback end = () => ended++;
        Messenger.AddListener("Ping", ping);
        Messenger.AddListener("Poke", poke);
        Messenger.AddListener("Scenario_End", end);
        // In one frame: timescale and fixedstep change Time, and gccollect destroys the Material
        // marked with MarkGC. broadcast and !! reach the Messenger listeners, one with two strings
        // and one with a string and Dog. getscenario stores the player's object under sc, and
        // throw_error logs boom.
        ScenarioPlayer player = Scenario.Play(@"
timescale 0.5
fixedstep 0.01
gccollect
print hello world
broadcast Ping a b
!! Poke x @Dog
getscenario sc
throw_error boom
syncto realtime
end
", dog);
        string log = Engine.Output(() => EngineLoop.Frame());
        Assert.Equal(0.5f, Time.timeScale);
        Assert.Equal(0.01f, Time.fixedDeltaTime);
        Assert.True(made == null);
        Assert.Contains("hello world", log);
        Assert.Equal("ab", heard);
        Assert.Same(dog, poked);
        Assert.Same(player.gameObject, ScenarioPlayer.GetObjVar("sc", null, true));
        Assert.Contains("boom", log);
        // Scenario_End has not fired yet: the error ends this frame's run before end.
        Assert.Equal(0, ended);

        // The line after the error runs in the next frame.
        EngineLoop.Frame();
        Assert.Equal(1, ended);
        Assert.Equal(Time.realtimeSinceStartup.ToString(), Scenario.Var("[Time.time]"));
        // SyncTimeRealtime is static; it is reset here so later tests keep engine time.
        ScenarioPlayer.SyncTimeRealtime = false;
        Messenger.RemoveListener("Ping", ping);
        Messenger.RemoveListener("Poke", poke);
        Messenger.RemoveListener("Scenario_End", end);

        EngineLoop.RegisterScene(1, "Next", () => { });
        EngineLoop.LoadSceneNow(1);
        // The 0.5 timescale set by the scenario does not survive the scene load.
        Assert.Equal(1f, Time.timeScale);
    }
}
