// Stand-in for the Unity engine's GUIContent (an inspector label's content): only named as a type, by
// FullInspector's label request.
namespace UnityEngine
{
    public class GUIContent { }
}
