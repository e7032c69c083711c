// Stand-in for the Unity engine's uGUI (UnityEngine.UI); nothing is drawn.
namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text;
    }
}
