/*
 * Tints this object's material with the parental gate back screen colour from AppSettings on
 * Awake, when the shader has _Color.
 */
using UnityEngine;

[DisallowMultipleComponent]
[RequireComponent(typeof(Renderer))]
public class ParentalGateBackScreen : MonoBehaviour {
    void Awake() {
        Renderer rend = GetComponent<Renderer>();
        if (rend != null && rend.material.HasProperty("_Color")) {
            AppSettings appSetting = AppSettings.instance;
            rend.material.color = appSetting.effect.parentalGateBackScreen.color;
        }
    }
}
