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
}
