// Stand-in for the Unity engine's immediate-mode GUI: the drawing state the game sets; nothing is drawn.
namespace UnityEngine
{
    public static class GUI
    {
        public static Color color = Color.white;
        public static int depth;

        public static void DrawTexture(Rect position, Texture image) { }
    }
}
