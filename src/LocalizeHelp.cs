/*
 * Restyles a TextMeshPro label after a language change. Across two end-of-frame waits it swaps in
 * a custom material, refreshes the font asset and mesh, and then applies the material again. Each
 * pass sets a white face, a fixed dilation and outline width, and an outline color chosen by
 * fontMode.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class LocalizeHelp : MonoBehaviour
{
	public enum FontMode
	{
		Red,
		Orange,
		Blue
	}

	public FontMode fontMode;

	/// <summary>
	/// Indexed by casting fontMode, so the order must match the FontMode enum.
	/// </summary>
	private Color[] FontColors = new Color[3]
	{
		new Color(0.376f, 0.016f, 0.533f, 1f),
		new Color(0.498f, 0f, 0f, 1f),
		new Color(0.0627f, 0f, 0.843f, 1f)
	};

	public void OnLangChanged()
	{
		StartCoroutine(WaitToTMP());
	}

	private IEnumerator WaitToTMP()
	{
		yield return new WaitForEndOfFrame();
		SetMaterial();
		yield return new WaitForEndOfFrame();
		TextMeshPro textMesh = GetComponent<TextMeshPro>();
		textMesh.UpdateFontAsset();
		textMesh.ForceMeshUpdate();
		SetMaterial();
	}

	private void SetMaterial()
	{
		MeshRenderer meshRenderer = GetComponent<MeshRenderer>();
		Debug.Log("material: " + meshRenderer.sharedMaterial.name);
		// Materials whose name already contains "_Custom" are kept; any other material is replaced
		// by the UNIVERSAL custom material when its name contains "UNIVERSAL", and by the CJK
		// material otherwise.
		if (!meshRenderer.sharedMaterial.name.Contains("_Custom"))
		{
			if (meshRenderer.sharedMaterial.name.Contains("UNIVERSAL"))
			{
				meshRenderer.material = Resources.Load<Material>("FontAssets/UNIVERSAL_VAG_SDF_PG_Custom");
			}
			else
			{
				meshRenderer.material = Resources.Load<Material>("FontAssets/NotoSansCJKkr-Bold_SDF_Material_Custom");
			}
		}
		// Reading material gives this renderer its own instance, so the settings below do not
		// change the shared asset.
		Material material = meshRenderer.material;
		material.SetFloat("_FaceDilate", 0.062f);
		material.SetColor("_FaceColor", Color.white);
		material.SetColor("_OutlineColor", FontColors[(int)fontMode]);
		material.SetFloat("_OutlineWidth", 0.141f);
	}
}
