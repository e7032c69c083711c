// Stand-in for TextMesh Pro's 3D text component (TMPro.TextMeshPro): keeps the text and font-size settings
// the game sets; nothing is drawn, so refreshing the font asset or the mesh has nothing to do.
using UnityEngine;

namespace TMPro
{
    public class TextMeshPro : MonoBehaviour
    {
        public string text = "";
        public float fontSize = 36f;
        public bool enableAutoSizing;

        public void UpdateFontAsset() { }

        public void ForceMeshUpdate() { }
    }
}
