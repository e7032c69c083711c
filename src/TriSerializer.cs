/*
 * Packs a triangle index list into a compact byte block and unpacks it again. Write cuts the
 * triangles into strips with TriSpanner.Deconstruct, renumbers vertices in first-use order through
 * id_remap, and stores a 2-bit code per face plus bit-packed differences between consecutive
 * vertex ids through BitWriter. TrisToBytes then reorders the vertex data to that numbering with
 * Remap. Read parses the same layout, unpacks codes and differences with the UnpackBits helpers
 * and rebuilds faces with TriSpanner.Reconstruct, so its output indexes the renumbered vertices.
 * The field order and widths in Write and Read must change together.
 */
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public static class TriSerializer {
  public static IEnumerable<int[]> GetSubmeshes( Mesh mesh )
  {
    int i;
    for (i = 0; i < mesh.subMeshCount; i++)
    {
      var tris = mesh.GetTriangles(i);
      yield return tris;
    }
  }

  public static void SetSubmeshes( Mesh mesh, List<int[]> submeshes )
  {
    mesh.subMeshCount = submeshes.Count;
    for (int i = 0; i < submeshes.Count; i++)
      {
	mesh.SetIndices(submeshes[i], MeshTopology.Triangles, i);
      }
  }

  /// <summary>
  /// Write fills id_remap with a new id or -1 for each old vertex, and Remap keeps only the
  /// vr_count used vertices, in first-use order, so the output triangles match newVert.
  /// </summary>
  public static void TrisToBytes
    (Vector3[] oldVert, int[] oldTriangle,
     out Vector3[] newVert, out byte[] newTrianglesBytes)
  {
    MemoryStream ms = new MemoryStream();
    int[] id_remap = new int[oldVert.Length];

    int vr_count =
      TriSerializer.Write(ms, oldTriangle, id_remap);
      
    newVert = TriSerializer.Remap(oldVert, id_remap, vr_count);
    newTrianglesBytes = ms.ToArray();
  }

  /// <summary>
  /// Bone weights go through the same remap, so they stay aligned with newVert.
  /// </summary>
  public static void TrisToBytes
    (Vector3[] oldVert, int[] oldTriangle,
     BoneWeight[] bw, out Vector3[] newVert,
     out byte[] newTrianglesBytes,
     out BoneWeight[] newBW)
  {
    MemoryStream ms = new MemoryStream();
    int[] id_remap = new int[oldVert.Length];

    int vr_count =
      TriSerializer.Write(ms, oldTriangle, id_remap);
      
    newVert = TriSerializer.Remap(oldVert, id_remap, vr_count);
    newBW = TriSerializer.Remap(bw, id_remap, vr_count);
    newTrianglesBytes = ms.ToArray();
  }

  /// <summary>
  /// Gives the bits needed for the values 0..count-1, at least 1: count 1 gives 1, count 4 gives 2
  /// and count 5 gives 3.
  /// </summary>
  static int RangeBits( int count )
    {
      return Mathf.Max(Mathf.CeilToInt(Mathf.Log(count, 2)), 1);
    }

  /// <summary>
  /// Slot id_remap[i] of the result takes src[i], and entries mapped to -1 are skipped. For
  /// example, id_remap {1,-1,0} with vr_count 2 gives {src[2], src[0]}. A null id_remap returns src
  /// itself.
  /// </summary>
  public static T[] Remap<T>(T[] src, int[] id_remap, int vr_count)
  {
    if (id_remap == null)
      return src;
    
    T[] dst = new T[vr_count];
    int i;
    for (i = 0; i < id_remap.Length; i++)
      {
	int remapped = id_remap[i];
	if (remapped >= 0)
	  dst[remapped] = src[i];
      }
    return dst;
  }

  /// <summary>
  /// Returns the number of distinct vertices used. id_remap is indexed by the original vertex id,
  /// so it must be longer than the largest id in triangles.
  /// </summary>
  public static int Write(Stream stream, int[] triangles,
			  int[] id_remap = null)
  {
    List<int> vq_all = new List<int>();
    List<int> hq_all = new List<int>();
    int id_min = int.MaxValue;
    int id_max = int.MinValue;
    int vr_count = 0;
    int vr0 = 0;
    int n  = 0;
      
    int i;
    for (i = 0; i < id_remap.Length; i++)
      id_remap[i] = -1;

    int cur = hq_all.Count;
    // New ids follow first use across all strips. The first three vertices of the stream store no
    // difference, because Read assumes they are 0, 1 and 2. Every later vertex stores its new id
    // minus the previous vertex's id, even across strip borders; for example, ids 0,1,2,3,1 give
    // the differences 1 and -2.
    TriSpanner.Deconstruct(triangles,
			   ( vq, hq ) =>
			   {
			     hq_all.AddRange(hq);
			     int k;
			     for (k = 0; k < vq.Count; k++)
			       {
				 int vi = vq[k];
				 int vrNew = id_remap[vi];
				 if (vrNew < 0)
				   {
				     id_remap[vi] = vrNew = vr_count++;
				   }
				 if (n >= 3)
				   {
				     // HQM extension.
				     int dv = vrNew - vr0;
				     if (id_min > dv)
				       id_min = dv;
				     if (id_max < dv)
				       id_max = dv;
				     vq_all.Add(dv);
				   }
				 n++;
				 vr0 = vrNew;
			       }
			   });
    int maxI = hq_all.Count;

    int bits = RangeBits(maxI + 1);

    // HQM extension.
    int bits2 = RangeBits(id_max - id_min + 1);
    // Read decodes 1 - id_min as an unsigned field, so a smallest difference above 1 would make
    // that field negative.
    if (id_min > 1 && vq_all.Count > 0)
      {
	throw new System.NotSupportedException
	  ("id_min <= 1 assumption failed!");
      }
    
    // simpleFrom counts the leading differences equal to 1, and setting i to the end stops the
    // loop at the first other value. For example, 1,1,-2,1 gives 2.
    int simpleFrom = 0;
    for (i = 0; i < vq_all.Count; i++)
      {
	if (vq_all[i] == 1)
	  simpleFrom = i + 1;
	else
	  i = vq_all.Count;
      }
    if (simpleFrom == vq_all.Count)
      {
	// single byte as 1 ed encoded by 0 rel id.
	bits2 |= Hqm.Escape;
      }
    
    // The counts below have 16 bits each; a longer list would be cut and read back wrong.
    if (hq_all.Count > 0xFFFF || vq_all.Count > 0xFFFF)
      {
	throw new System.NotSupportedException
	  ("16-bit count limit exceeded!");
      }

    BitWriter w = new BitWriter(stream);
	
    // Header fields are whole bytes, low byte first, read back unsigned: code count and delta
    // count in 16 bits each, then the width byte with its flag.
    w.Write(hq_all.Count, 16);
    w.Write(vq_all.Count, 16); // HQM extension.
    w.Write(bits2, 8); // HQM extension.
    bits = bits2 & 0x1F;

    // (assume) id min is frequently of very small number.
    if (bits < 9)
      {
	// Read recovers id_min as 1 minus this field and uses the same width < 9 test to choose one or
	// two bytes, so both tests must stay in step.
	w.Write((byte)(1 - id_min), 8);
      }
    else
      {
	w.Write((short)(1 - id_min), 16);
      }
    
    if (simpleFrom != vq_all.Count)
      w.Write(simpleFrom, 16);
    
    // Codes are stored 2 bits each, with the first code in the lowest bits of a byte.
    for (i = 0; i < hq_all.Count; i++)
    {
      w.Write(hq_all[i], 2);
    }

    // The flush pads the codes to a whole byte, because Read takes (count*2+7)/8 bytes for them
    // and starts the differences on the next byte.
    w.Flush();

    if (vq_all.Count != simpleFrom)
      {
	// Each value is stored as difference - id_min, which lands in 0..range-1. For example, with
	// id_min -2 the differences -2 and 1 become 0 and 3 in 2 bits.
	for (i = simpleFrom; i < vq_all.Count; i++)
	  w.Write(vq_all[i] - id_min, bits);
      }
    
    w.Flush();

    return vr_count;
  }

  /// <summary>
  /// Unpacks maxI 2-bit codes, low bits first, from length bytes at bIndex and advances bIndex past
  /// them. While four or more codes remain, each byte yields four; the last byte yields only the
  /// rest, so maxI 5 reads data[4] alone from the second byte.
  /// </summary>
  public static void UnpackBitsHQ( byte[] packed, int[] data, int maxI, int length, ref int bIndex )
  {
    int data_i = 0;
    int j;
    byte b;

    int end = bIndex+length;
    for (j = bIndex; j < end; j++)
      {
	b = packed[j];
	if (data_i < maxI-3)
	{
	    data[data_i++] = ((b  &   3)          );
	    data[data_i++] = ((b  &  12) >> 2     );
	    data[data_i++] = ((b  &  48) >> 4     );
	    data[data_i++] = ((b  & 192) >> 6     );
	}
	else
	  {
	    while (data_i < maxI)
	      {
		data[data_i++] = b & 3;
		b >>= 2;
	      }
	  }
      }

    bIndex = bIndex+length;
  }

  // HQM
  public static void UnpackBits( byte[] packed,
			  int n,
			  int[] data, int i, int id_min,
			  int maxI, int length, ref int bIndex )
  {
    int m = (1 << n) - 1;
    int buffer = 0;
    int count = 0;
    int j;

    int end = bIndex+length;
    for (j = bIndex; j < end; j++)
      {
	buffer |= packed[j] << count;
	count += 8;
	
	while (count >= n && i < maxI)
	  {
	    data[i] = ((buffer & m) + id_min) + data[i-1];
	    buffer >>= n;
	    count -= n;
	    i++;
	  }
      }

    bIndex = bIndex+length;
  }

  /// <summary>
  /// This is the 1-bit form, with eight values per byte and the lowest bit first; the tail byte
  /// fills only up to maxI.
  /// </summary>
  public static void UnpackBits1( byte[] packed, 
			   int[] data, int i, int id_min,
			   int maxI, int length, ref int bIndex )
  {
    byte b = 0;
    int j;

    int end = bIndex+length;
    for (j = bIndex; j < end; j++)
      {
	b = packed[j];
	if (i < maxI-7)
	  {
	    data[i] = ((b & 0x1) >> 0) + id_min + data[i-1]; i++;
	    data[i] = ((b & 0x2) >> 1) + id_min + data[i-1]; i++;
	    data[i] = ((b & 0x4) >> 2) + id_min + data[i-1]; i++;
	    data[i] = ((b & 0x8) >> 3) + id_min + data[i-1]; i++;
	    data[i] = ((b & 0x10) >> 4) + id_min + data[i-1]; i++;
	    data[i] = ((b & 0x20) >> 5) + id_min + data[i-1]; i++;
	    data[i] = ((b & 0x40) >> 6) + id_min + data[i-1]; i++;
	    data[i] = ((b & 0x80) >> 7) + id_min + data[i-1]; i++;
	  }
	else
	  {
	    while (i < maxI)
	      {
		data[i] = ((b / 1) % 2) + id_min + data[i-1]; i++;
		b >>= 1;
	      }
	  }
      }

    bIndex = bIndex+length;
  }

  /// <summary>
  /// This is the 2-bit form, with four values per byte and the lowest pair first.
  /// </summary>
  public static void UnpackBits2( byte[] packed, 
			   int[] data, int i, int id_min,
			   int maxI, int length, ref int bIndex )
  {
    byte b = 0;
    int j;

    int end = bIndex+length;
    for (j = bIndex; j < end; j++)
      {
	b = packed[j];
	if (i < maxI-3)
	  {
	    data[i] = ((b & 0x3) >> 0) + id_min + data[i-1]; i++;
	    data[i] = ((b & 0xC) >> 2) + id_min + data[i-1]; i++;
	    data[i] = ((b & 0x30) >> 4) + id_min + data[i-1]; i++;
	    data[i] = ((b & 0xC0) >> 6) + id_min + data[i-1]; i++;
	  }
	else
	  {
	    while (i < maxI)
	      {
		data[i] = ((b / 1) % 4) + id_min + data[i-1]; i++;
		b >>= 2;
	      }
	  }
      }

    bIndex = bIndex+length;
  }

  /// <summary>
  /// This is the 4-bit form, with the low nibble first; when one value remains, only the low nibble
  /// is used.
  /// </summary>
  public static void UnpackBits4( byte[] packed, 
			   int[] data, int i, int id_min,
			   int maxI, int length, ref int bIndex )
  {
    byte b = 0;
    int j;

    int end = bIndex+length;
    for (j = bIndex; j < end; j++)
      {
	b = packed[j];
	if (i < maxI-1)
	  {
	    data[i] = ((b & 0xF) >> 0) + id_min + data[i-1]; i++;
	    data[i] = ((b & 0xF0) >> 4) + id_min + data[i-1]; i++;
	  }
	else
	  {
	    data[i] = ((b & 0xF) >> 0) + id_min + data[i-1]; i++;
	  }
      }

    bIndex = bIndex+length;
  }

  /// <summary>
  /// Reads one block at bIndex and leaves bIndex just past it. The second field is the count of
  /// stored differences, so the id sequence holds that many entries plus three.
  /// </summary>
  public static int[] Read( byte[] bytes, ref int bIndex )
  {
    int total = ((bytes[bIndex+1] << 8) | bytes[bIndex+0]);
    bIndex += 2;
    int vr_count = ((bytes[bIndex+1] << 8) | bytes[bIndex+0]);
    bIndex += 2;
    int bits = bytes[bIndex++];
    
    int id_min;
    int bits2 = bits & 0x1F;
    // HQM extension.
    if (bits2 < 9)
      {
	id_min = 1 - bytes[bIndex++];
      }
    else
      {
	id_min = 1 - ((bytes[bIndex+1] << 8) | bytes[bIndex+0]);
	bIndex += 2;
      }
    
    bool useEscape = (bits & Hqm.Escape) == Hqm.Escape;
    int simpleFrom = 0;

    if (!useEscape)
    {
      simpleFrom = ((bytes[bIndex+1] << 8) | bytes[bIndex+0]);
      bIndex += 2;
    }

    int[] data = new int[total];

    // This is 2 bits per code rounded up to bytes, so 5 codes take 2 bytes.
    int comp_length = (total*2+7)/8;

    UnpackBitsHQ(bytes, data, total, comp_length, ref bIndex);

    // Ids 0, 1 and 2, then the leading run of 1-differences, equal their positions; only entries
    // from simpleFrom+3 on come from bits.
    int[] indices = new int[vr_count+3];
    
    indices[0] = 0;
    indices[1] = 1;
    indices[2] = 2;
    if (useEscape)
      {
	for (int ar = 3; ar < vr_count+3; ar++)
	  indices[ar] = ar;
      }
    else
      {
	int ref0 = simpleFrom+3;
	int ar;
	for (ar = 3; ar < simpleFrom+3; ar++)
	  indices[ar] = ar;
	
	// The remaining differences are read at bits2 bits each. Widths 1, 2 and 4 use the
	// byte-aligned helpers, and any other width uses the general one.
	comp_length = ((vr_count-simpleFrom)*bits2+7)/8;
	if (bits2 == 1)
	  UnpackBits1(bytes, indices, ref0, id_min, vr_count + 3, comp_length,
		      ref bIndex);
	else if (bits2 == 2)
	  UnpackBits2(bytes, indices, ref0, id_min, vr_count + 3, comp_length,
		      ref bIndex);
	else if (bits2 == 4)
	  UnpackBits4(bytes, indices, ref0, id_min, vr_count + 3, comp_length,
		      ref bIndex);
	else
	  UnpackBits(bytes, bits2, indices, ref0, id_min, vr_count + 3, comp_length,
		     ref bIndex);
      }
    
    // total is the face count, so total*3 indices come back.
    return TriSpanner.Reconstruct(indices, data, total);
  }

  private static class Hqm
  {
    public const int Escape =  0x20;
  }
}

/// <summary>
/// Converts between triangles and strips. Each strip is two start vertices plus one vertex and a
/// 2-bit code per face, where the code says which neighbours the walk continues to. Reconstruct
/// replays the codes in the same order, including a first-in, first-out queue of forks, to rebuild
/// the faces.
/// </summary>
static class TriSpanner
{
  /// <summary>
  /// Each strip reads two vertices, and every further vertex forms the triangle (v0, v1, v2). Code
  /// bit 2 keeps v0 and sets v1 to v2. Bit 1 alone sets v0 to v2, and both bits together also queue
  /// this triangle as a fork. Code 0 resumes the oldest fork or, with none queued, ends the strip.
  /// </summary>
  public static int[] Reconstruct(int[] vq, int[] hq, int count)
    {
      int vi = -1;
      int hi = -1;
      int vLen = vq.Length;
      int hLen = hq.Length;

      Queue<int> forksStack = new Queue<int>();
      int[] unpacked = new int[count*3];
      int j = 0;
      while (j < count*3)
      {
	int v0 = 0;
	int v1 = 0;
	int v2 = 0;
	int code = 0;
	  
	v0 = vq[++vi];
	v1 = vq[++vi];

	while (++vi != vLen && ++hi != hLen)
	  {
	    v2 = vq[vi];
	    code = hq[hi];
	    unpacked[j++] = v0;
	    unpacked[j++] = v1;
	    unpacked[j++] = v2;
	    
	    if ((code & 2) != 0)
	      {
		// F 
		if ((code & 1) != 0)
		  {
		    forksStack.Enqueue(j - 3);
		  }
		v1 = v2;
		continue;
	      }
	    if ((code & 1) != 0)
	      {
		// L
		v0 = v2;
		continue;
	      }
	    if (forksStack.Count == 0)
	      break;
	    // Forks are queued at triangle starts, so the offset is 0 and the walk resumes across edge
	    // (v2, v1), the edge Deconstruct queued.
	    int fork = forksStack.Dequeue();
	    int forkOffset = fork % 3;
	    int forkBase = fork - forkOffset;
	    v0 = unpacked[forkBase + (forkOffset + 2) % 3];
	    v1 = unpacked[forkBase + (forkOffset + 1) % 3];
	  } // while
      }

      return unpacked;
    }

  /// <summary>
  /// A walk enters a face through an edge, adds the vertex opposite it and marks the face done. It
  /// prefers the neighbour across the edge from that vertex to the strip's first vertex (code 2)
  /// over the one across the edge from the second vertex to it (code 1), and queues the latter as a
  /// fork when both are open. Each strip's lists go to callback in order.
  /// </summary>
  public static void Deconstruct
    (int[] tris, Action<List<int>, List<int>> callback)
  {
    int[] adjs = BuildAdjacency(tris);
    bool[] done = new bool[adjs.Length/3];
    
    // A fork holds the edge to resume in its high 32 bits and the index of its code in its low
    // bits.
    Queue<long> forksStack = new Queue<long>();
    
    while (true)
    {
      int start = FindStartEdge(adjs, done);
      if (start < 0)
	break;

      List<int> vertices = new List<int>();
      List<int> hq = new List<int>();

      while (start >= 0)
      {
	int face = start / 3;

	// A done face is either a dead end or a fork already reached another way. In the second case
	// the fork's code loses bit 1, so Reconstruct never queues it and both queues stay in step.
	if (done[face]) {
	  if (forksStack.Count == 0) {
	    break;
	  }
	  long f = forksStack.Dequeue();
	  start = (int) (f >> 32);
	  if (done[start / 3]) {
	    hq[(int) (f & 0x7fffffff)] &= Code.F;
	  }
	  continue;
	}

	int offset = start - face * 3;
	int next = (offset + 1) % 3;
	int prev = (offset + 2) % 3;

	// A strip's first face emits its entry-edge vertices, which gives a rotation of the face's own
	// order and keeps its winding.
	if (vertices.Count == 0)
	{
	  vertices.Add(tris[face * 3 + next]);
	  vertices.Add(tris[face * 3 + prev]);
	}

	vertices.Add(tris[start]);

	done[face] = true;

	int nextEdge = adjs[face * 3 + next];
	int prevEdge = adjs[face * 3 + prev];
	bool hasNextFace = nextEdge >= 0 && !done[nextEdge / 3];
	bool hasPreviousFace = prevEdge >= 0 && !done[prevEdge / 3];

	hq.Add((hasNextFace ? 0x1 : 0) | (hasPreviousFace ? 0x2 : 0));

	if (hasPreviousFace)
	{
	  if (hasNextFace)
	    forksStack.Enqueue((((long) nextEdge) << 32) | (long) (hq.Count - 1));
	  start = prevEdge;
	} else if (hasNextFace)
	{
	  start = nextEdge;
	}
      }

      callback(vertices, hq);
    }
  }

  /// <summary>
  /// Returns the first neighbourless edge of an undone face, scanning faces in order. Failing that,
  /// it returns edge 0 of the last undone face, and -1 when all faces are done.
  /// </summary>
  static int FindStartEdge(int[] adjs, bool[] done)
  {
    int start = -1;
    int i;
    for (i = 0; i < done.Length; i++)
    {
      if (done[i])
        continue;
        
        start = i * 3;
        
      int e;
      for (e = 0; e < 3; e++)
        if (adjs[start + e] < 0)
          return start + e;
        }
    
    return start;
  }

  /// <summary>
  /// Slot face*3+k is the edge opposite corner k and receives the matching slot in the neighbouring
  /// face, or -1. Each edge is filed under its reversed direction, stored as slot+1, so the
  /// neighbour walking it the other way finds it. A set high half marks a finished pair, so a third
  /// face on an edge throws.
  /// </summary>
  static int[] BuildAdjacency(int[] tris)
  {
    int[] adjs = new int[(tris.Length / 3) * 3];
    Dictionary<ulong, ulong> edges = new Dictionary<ulong, ulong>();

    for (int i = 0; i < adjs.Length; i += 3)
    {
      for (int k = 0; k < 3; k++)
      {
        adjs[i + k] = -1;
        
        ulong v0 = (ulong) tris[i + (k + 1) % 3];
        ulong v1 = (ulong) tris[i + (k + 2) % 3];

        ulong key = v0 | (v1 << 32);
        ulong adjFace;
        if (!edges.TryGetValue(key, out adjFace))
        {
          key = v1 | (v0 << 32);
          // This key exists when an earlier face runs along the edge in the same direction.
          if (edges.ContainsKey(key))
            throw new ArgumentException("Mesh is non-manifold!");
          
          edges.Add(key, (ulong)(i + k + 1));
        } else
        {
          if (adjFace > 0xffffffff)
            throw new ArgumentException("Mesh is non-manifold!");
                        
          edges[key] = adjFace | (((ulong)(i + k + 1)) << 32);
                        
          int adj = (int)adjFace - 1;
          adjs[i + k] = adj;
          adjs[adj] = i + k;
        }
      }
    }

    return adjs;
  }

  /// <summary>
  /// These are the code bits: L marks an open face across nextEdge and F one across prevEdge.
  /// </summary>
  static class Code
  {
    public const int L = 0x1;
    public const int F = 0x2;
  }
}

/// <summary>
/// Packs bits least significant first, with c counting the pending bits in buf. A byte is written
/// once eight bits are available.
/// </summary>
class BitWriter : IDisposable
{
  Stream stream;
  int buf = 0;
  int c = 0;

  public BitWriter(Stream stream)
  {
    this.stream = stream;
  }

  public Stream BaseStream
  {
    get { return this.stream; }
  }

  void IDisposable.Dispose()
  {
    Close();
    stream.Dispose();
  }

  public void Write(bool b)
  {
    Write(b ? 1 : 0, 1);
  }

  /// <summary>
  /// With 3 bits pending, writing 7 bits emits the pending bits plus the low 5 new ones as a byte
  /// and leaves 2 bits pending.
  /// </summary>
  public void Write(int data, int n)
  {
    if (n < 0 || n > 32)
      throw new ArgumentOutOfRangeException("n");

    while (true)
    {
      if (c + n < 8)
      {
        // rest of data fits into the buffer, we're done.
        buf |= (data & (1 << n) - 1) << c;
        c += n;
        break;
      }

      // this fills the buffer with just enough data to 'byte align' it
      stream.WriteByte((byte)((buf | data << c) & 0xFF));

      data >>= (8 - c);
      n -= (8 - c);

      // and resets the buffer to clear out the bits that were used.
      buf = 0;
      c = 0;
    }
  }

  public void Close()
  {
    Flush();
    stream.Close();
  }

  /// <summary>
  /// The unused high bits of a partial byte are written as zero.
  /// </summary>
  public void Flush()
  {
    if (c > 0)
    {
      stream.WriteByte((byte)buf);
      buf = 0;
      c = 0;
    }

    stream.Flush();
  }
}
