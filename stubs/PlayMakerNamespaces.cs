// Stand-in for the namespaces of three Unity-store libraries that the game names only in using lines and
// calls nothing from: PlayMaker (HutongGames.PlayMaker), SimpleJSON and U4D.
namespace HutongGames.PlayMaker { }
namespace SimpleJSON { }
namespace U4D { }
