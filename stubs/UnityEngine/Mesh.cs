// Stand-in for the Unity engine's Mesh (its submeshes' index lists, nothing is drawn) and the BoneWeight of a
// skinned vertex.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum MeshTopology { Triangles = 0 }

    public class Mesh : Object
    {
        readonly List<int[]> _submeshes = new List<int[]>();

        /// <summary>Setting it adds empty submeshes or drops the last ones.</summary>
        public int subMeshCount
        {
            get { return _submeshes.Count; }
            set
            {
                while (_submeshes.Count < value) _submeshes.Add(new int[0]);
                if (_submeshes.Count > value) _submeshes.RemoveRange(value, _submeshes.Count - value);
            }
        }

        public int[] GetTriangles(int submesh) { return (int[])_submeshes[submesh].Clone(); }

        public void SetIndices(int[] indices, MeshTopology topology, int submesh) { _submeshes[submesh] = (int[])indices.Clone(); }
    }

    public struct BoneWeight
    {
    }
}
