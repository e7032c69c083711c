using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
    /// <summary>
    /// Put on a prefab that came from a downloaded bundle. A bundle carries shaders built for the
    /// platform it was made for; on Start every material of the prefab's renderers (inactive ones
    /// too) is bound again to the running platform's shader of the same name.
    /// </summary>
    public class ReApplyShadersBehaviour : MonoBehaviour
    {
        private void Start()
        {
            foreach (Renderer objRenderer in GetComponentsInChildren<Renderer>(true))
            {
                Material material = objRenderer.material;
                if (material == null || material.shader == null) { continue; }

                Shader shader = Shader.Find(material.shader.name);
                if (shader != null) { material.shader = shader; }
            }
        }
    }
}
