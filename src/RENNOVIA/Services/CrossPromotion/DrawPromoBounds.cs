/*
 * Draws colored line segments with GL after the camera renders. Callers must resubmit outlines
 * every frame, because Update discards them.
 */
using System.Collections.Generic;
using UnityEngine;

namespace RENNOVIA.Services.CrossPromotion
{
public class DrawPromoBounds: MonoBehaviour
{
	Material _lineMaterial;
	List<Color> _colors = new List<Color>();
	List<Vector3[,]> _outlines = new List<Vector3[,]>();

	public void SetParameters(Vector3[,] newOutlines, Color newcolor)
	{
		if (newOutlines == null) return;
		if (_outlines == null) return;

		if (newOutlines.GetLength(0) > 0)
		{
			_outlines.Add(newOutlines);
			_colors.Add(newcolor);
		}
	}

	void Start()
	{
        _lineMaterial = Resources.Load<Material>("UI/CPShaders/cp_preload_M_P_Add");
	}

	void Update()
	{
		// New lists each frame, so outlines live for only one frame.
		_outlines = new List<Vector3[,]>();
		_colors = new List<Color>();
	}

	private void OnPostRender()
	{
		if (_outlines == null) return;
		_lineMaterial.SetPass(0);
		GL.Begin(GL.LINES);
		for(var i = 0; i < _outlines.Count; i++)
		{
			GL.Color(_colors[i]);
			// Each row j of an outline is one segment from [j,0] to [j,1]. A 4×2 array draws four
			// segments.
			for (var j = 0; j < _outlines[i].GetLength(0); j++)
			{
				GL.Vertex(_outlines[i][j, 0]);
				GL.Vertex(_outlines[i][j, 1]);
			}
		}
		GL.End();
	}
}
}
