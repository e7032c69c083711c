// Stand-in for the Unity engine's MeshRenderer: a Renderer (its material); no mesh is drawn.
namespace UnityEngine
{
    public class MeshRenderer : Renderer { }
}
