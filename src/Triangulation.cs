/*
 * Stores 2D polygon outlines as a point array plus two parallel arrays of edge start and end
 * indices, and splits such outlines into pieces with a sweep that visits vertices in a given
 * order. Mesh2D edits outlines by scaling, appending and mirroring them across a line.
 * PolyVertexNbors turns directed edges into per-vertex previous/next links. MonotoneDecomposition
 * takes the mesh, a flat edge list, the visit order as point/id pairs and a neighbor table, and
 * must be Reset before Step is called once per listed vertex. Each step labels the vertex, updates
 * per-edge helper records and piece ids, and appends doubled diagonals to the edge list it was
 * given.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Edge i runs from pts[edgeA[i]] to pts[edgeB[i]], so edgeA and edgeB must always have the same
/// length and hold valid indices into pts.
/// </summary>
[Serializable]
public class Mesh2D
{
	public Vector2[] pts;
	public int[] edgeA;
	public int[] edgeB;

	/// <summary>
	/// Copies all three arrays through Utils.Duplicate, so later in-place edits such as ScalePoints
	/// or Append act on the copy's arrays.
	/// </summary>
	public virtual Mesh2D Duplicate()
	{
		Mesh2D mesh = new Mesh2D();
		mesh.pts = Utils.Duplicate(pts);
		mesh.edgeA = Utils.Duplicate(edgeA);
		mesh.edgeB = Utils.Duplicate(edgeB);
		return mesh;
	}

	public virtual int GetNumVertices()
	{
		return pts.Length;
	}

	public virtual int GetNumEdges()
	{
		return edgeA.Length;
	}

	public virtual Vector2 GetEdgeStart(int edge)
	{
		return pts[edgeA[edge]];
	}

	public virtual Vector2 GetEdgeEnd(int edge)
	{
		return pts[edgeB[edge]];
	}

	public virtual void DebugDraw(Color color, float dur)
	{
		// Debug.DrawLine lines last dur seconds; the final false turns off depth testing.
		for (int i = 0; i < edgeA.Length; i++)
		{
			int v0 = edgeA[i];
			int v1 = edgeB[i];
			Debug.DrawLine(Utils.ToVector3(pts[v0]), Utils.ToVector3(pts[v1]), color, dur, false);
		}
	}

	/// <summary>
	/// A null pts is skipped, so scaling a mesh with no points yet does nothing.
	/// </summary>
	public virtual void ScalePoints(float s)
	{
		if (pts != null)
		{
			for (int i = 0; i < pts.Length; i++)
			{
				pts[i] *= s;
			}
		}
	}

	/// <summary>
	/// Cuts the outline along the line through l0 and l1, keeps the points on one side, and adds a
	/// mirrored copy of the kept part. Edges that cross the line are cut at the crossing point, and
	/// edges with both ends dropped are removed. Swapping l0 and l1 when keepRight is false flips
	/// the normal, so the other side is kept.
	/// </summary>
	public virtual void Reflect(Vector2 l0, Vector2 l1, bool keepRight, bool mirrorOrientation)
	{
		int numPts = pts.Length;
		int i = 0;
		if (!keepRight)
		{
			Vector2 tmp = l0;
			l0 = l1;
			l1 = tmp;
		}
		Vector2 lineDir = (l1 - l0).normalized;
		// A point is kept when its direction from l0 has a positive dot product with this negated
		// PerpCCW vector.
		Vector2 lineNorm = -1f * Math2D.PerpCCW(lineDir).normalized;
		bool[] pointIsKept = new bool[numPts];
		i = 0;
		while (i < numPts)
		{
			Vector2 lToP = pts[i] - l0;
			Vector2 lToPDir = lToP.normalized;
			float dotProd = Vector2.Dot(lToPDir, lineNorm);
			// Points within 0.0001 of the line, measured by the dot product of the unit direction,
			// count as dropped and are pushed 0.0001 against the normal. A point equal to l0 has a
			// zero direction and a zero dot, so it is dropped too.
			if (Mathf.Abs(dotProd) < 0.0001f)
			{
				pointIsKept[i] = false;
				pts[i] = pts[i] - lineNorm * 0.0001f;
			}
			else
			{
				pointIsKept[i] = dotProd > 0;
			}
			i = i + 1;
		}
		UnityScript.Lang.Array newPts = new UnityScript.Lang.Array();
		int[] reflectIds = new int[numPts];
		int[] ptIds = new int[numPts];
		i = 0;
		while (i < numPts)
		{
			// Each kept point adds two entries, the original and then its reflection. For example,
			// if points 0 and 2 are kept, ptIds[0]=0, reflectIds[0]=1, ptIds[2]=2 and
			// reflectIds[2]=3.
			if (pointIsKept[i])
			{
				newPts.Push(pts[i]);
				ptIds[i] = newPts.length - 1;
				newPts.Push(Math2D.Reflect2D(pts[i], l0, l1));
				reflectIds[i] = newPts.length - 1;
			}
			i = i + 1;
		}
		UnityScript.Lang.Array newEdgeA = new UnityScript.Lang.Array();
		UnityScript.Lang.Array newEdgeB = new UnityScript.Lang.Array();
		i = 0;
		while (i < edgeA.Length)
		{
			int iA = edgeA[i];
			int iB = edgeB[i];
			// Edges are written as matching entries in newEdgeA and newEdgeB, so the order of the
			// two Push calls inside a branch does not matter. Only the pairing of the entries
			// does.
			if (pointIsKept[iA] && pointIsKept[iB])
			{
				newEdgeA.Push(ptIds[iA]);
				newEdgeB.Push(ptIds[iB]);
				// With mirrorOrientation the reflected edge runs A'->B'. Otherwise it runs B'->A',
				// which reverses the direction that the reflection flipped.
				if (mirrorOrientation)
				{
					newEdgeB.Push(reflectIds[iB]);
					newEdgeA.Push(reflectIds[iA]);
				}
				else
				{
					newEdgeA.Push(reflectIds[iB]);
					newEdgeB.Push(reflectIds[iA]);
				}
			}
			else if (pointIsKept[iA] && !pointIsKept[iB])
			{
				// The crossing point lies on the mirror line, so it is its own reflection and is
				// added once. Both the original part (A->I) and the mirrored part (I->A' by
				// default) use it. Each crossing edge adds its own point, even if another edge
				// crosses at the same spot.
				Vector2 intersection = Math2D.Intersect2DLines(l0, l1, pts[iA], pts[iB]);
				newPts.Push(intersection);
				int newId = newPts.length - 1;
				newEdgeA.Push(ptIds[iA]);
				newEdgeB.Push(newId);
				if (mirrorOrientation)
				{
					newEdgeB.Push(newId);
					newEdgeA.Push(reflectIds[iA]);
				}
				else
				{
					newEdgeA.Push(newId);
					newEdgeB.Push(reflectIds[iA]);
				}
			}
			else if (!pointIsKept[iA] && pointIsKept[iB])
			{
				Vector2 intersection = Math2D.Intersect2DLines(l0, l1, pts[iA], pts[iB]);
				newPts.Push(intersection);
				int newId = newPts.length - 1;
				if (mirrorOrientation)
				{
					newEdgeB.Push(reflectIds[iB]);
					newEdgeA.Push(newId);
				}
				else
				{
					newEdgeA.Push(reflectIds[iB]);
					newEdgeB.Push(newId);
				}
				newEdgeA.Push(newId);
				newEdgeB.Push(ptIds[iB]);
			}
			i = i + 1;
		}
		pts = newPts.ToBuiltin(typeof(Vector2)) as Vector2[];
		edgeA = newEdgeA.ToBuiltin(typeof(int)) as int[];
		edgeB = newEdgeB.ToBuiltin(typeof(int)) as int[];
	}

	public virtual void Reflect(Vector2 l0, Vector2 l1, bool keepRight)
	{
		Reflect(l0, l1, keepRight, false);
	}

	/// <summary>
	/// Missing arrays are treated as empty. The other mesh's indices are shifted by this mesh's old
	/// point count. For example, if this mesh had 4 points, the other's edge (0,1) becomes (4,5).
	/// </summary>
	public virtual void Append(Mesh2D other)
	{
		if (pts == null)
		{
			pts = new Vector2[0];
		}
		if (edgeA == null)
		{
			edgeA = new int[0];
		}
		if (edgeB == null)
		{
			edgeB = new int[0];
		}
		int thisNumPts = pts.Length;
		int thisNumEdges = edgeA.Length;
		pts = Utils.Concatenate(pts, other.pts);
		edgeA = Utils.Concatenate(edgeA, other.edgeA);
		edgeB = Utils.Concatenate(edgeB, other.edgeB);
		for (int i = 0; i < other.edgeA.Length; i++)
		{
			edgeA[thisNumEdges + i] += thisNumPts;
			edgeB[thisNumEdges + i] += thisNumPts;
		}
	}

	/// <summary>
	/// An empty mesh returns true. Otherwise every point must pass Rect.Contains.
	/// </summary>
	public virtual bool ContainedBy(Rect r)
	{
		for (int i = 0; i < pts.Length; i++)
		{
			if (!r.Contains(pts[i]))
			{
				return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Follows edges end to start from startEid, taking the lowest-index edge that starts where the
	/// current one ends, until it reaches an edge that ends at startEid's start vertex. The outline
	/// must be closed at that vertex and must give every vertex on the way an outgoing edge.
	/// </summary>
	public virtual List<int> GetEdgeLoop(int startEid)
	{
		List<int> eids = new List<int>();
		eids.Add(startEid);
		int currEdge = startEid;
		while (edgeA[startEid] != edgeB[currEdge])
		{
			for (int i = 0; i < edgeA.Length; i++)
			{
				if (edgeA[i] == edgeB[currEdge])
				{
					eids.Add(i);
					currEdge = i;
					break;
				}
			}
		}
		return eids;
	}
}

/// <summary>
/// Interleaved neighbor table: data[2*vid] is the previous vertex and data[2*vid+1] is the next
/// vertex. The value -1 means no edge set that link.
/// </summary>
[Serializable]
public class PolyVertexNbors
{
	private int[] data;

	public virtual int GetPrev(int vid)
	{
		return data[2 * vid + 0];
	}

	public virtual int GetNext(int vid)
	{
		return data[2 * vid + 1];
	}

	public virtual void SetPrev(int vid, int nbor)
	{
		data[2 * vid + 0] = nbor;
	}

	public virtual void SetNext(int vid, int nbor)
	{
		data[2 * vid + 1] = nbor;
	}

	/// <summary>
	/// Adjacency in either direction is found by checking both previous links. The next links
	/// mirror the same edges.
	/// </summary>
	public virtual bool AreNeighbors(int a, int b)
	{
		bool nbors = GetPrev(a) == b;
		if (!nbors)
		{
			nbors = GetPrev(b) == a;
		}
		return nbors;
	}

	/// <summary>
	/// Only the previous slot is checked. A vertex whose only edge goes out from it counts as
	/// unused.
	/// </summary>
	public virtual bool IsUsed(int vid)
	{
		return data[2 * vid + 0] != -1;
	}

	/// <summary>
	/// Each edge a-&gt;b sets next(a)=b and prev(b)=a. With isClockwise the edges are read
	/// reversed, so the links follow the opposite winding. If a vertex has two edges in the same
	/// direction, the later one overwrites the earlier link.
	/// </summary>
	public virtual void Reset(Mesh2D poly, bool isClockwise)
	{
		int numVerts = poly.GetNumVertices();
		int numEdges = poly.GetNumEdges();
		data = new int[2 * numVerts];
		for (int i = 0; i < data.Length; i++)
		{
			data[i] = -1;
		}
		for (int i = 0; i < numEdges; i++)
		{
			int aid = poly.edgeA[i];
			int bid = poly.edgeB[i];
			if (isClockwise)
			{
				aid = poly.edgeB[i];
				bid = poly.edgeA[i];
			}
			SetPrev(bid, aid);
			SetNext(aid, bid);
		}
	}

	/// <summary>
	/// Same links, built from a flat list where edge e is edge2verts[2e] -&gt; edge2verts[2e+1].
	/// Only the ids listed in activeEdges are used.
	/// </summary>
	public virtual void Reset(int numVerts, List<int> edge2verts, List<int> activeEdges)
	{
		data = new int[2 * numVerts];
		for (int i = 0; i < 2 * numVerts; i++)
		{
			data[i] = -1;
		}
		for (int i = 0; i < activeEdges.Count; i++)
		{
			int eid = activeEdges[i];
			int aid = edge2verts[2 * eid + 0];
			int bid = edge2verts[2 * eid + 1];
			SetPrev(bid, aid);
			SetNext(aid, bid);
		}
	}
}

[Serializable]
public class Vector2IdPair
{
	public Vector2 v;
	public int id;

	/// <summary>
	/// Compares only the points through ProGeo.CompareByXThenY and ignores the ids. This lets it
	/// act as a sort comparison that keeps each point tied to its vertex id.
	/// </summary>
	public static int CompareByX(Vector2IdPair a, Vector2IdPair b)
	{
		return ProGeo.CompareByXThenY(a.v, b.v);
	}
}

[Serializable]
public class TriIndices
{
	public int[] verts;

	public TriIndices()
	{
		verts = new int[3];
	}
}

[Serializable]
public class MonotoneDecomposition
{
	/// <summary>
	/// Record for an edge the sweep is crossing. It holds the last vertex met below or on it (vid),
	/// that vertex's type, and the pieces above (top) and below (bot) the vertex.
	/// </summary>
	[Serializable]
	public class HelperInfo
	{
		public int vid;
		public VertType type;
		public int topPieceId;
		public int botPieceId;
		public virtual bool IsMerge() { return type == VertType.MERGE; }
	}

	[Serializable] public enum VertType { REGULAR_TOP, REGULAR_BOTTOM, START, END, MERGE, SPLIT }

	/// <summary>
	/// edge2verts is the caller's list, and diagonals are appended to it. edgePieceId grows with
	/// it, while edgeHelper keeps the input edge count. A non-null edgeHelper entry means the edge
	/// is active.
	/// </summary>
	private Mesh2D poly;
	private List<int> edge2verts;
	private List<Vector2IdPair> sortedVerts;
	private PolyVertexNbors nbors;

	private List<HelperInfo> edgeHelper;
	private List<int> edgePieceId;
	private int numPieces;
	private List<int> vert2prevEdge;
	private List<int> vert2nextEdge;

	/// <summary>
	/// Debug labels, such as "S-0" for a start vertex handled in step 0.
	/// </summary>
	private List<string> vert2type;
	private int currSid;

	public MonotoneDecomposition()
	{
		vert2prevEdge = new List<int>();
		vert2nextEdge = new List<int>();
		vert2type = new List<string>();
	}

	public virtual string GetVertexType(int vid)
	{
		return vert2type[vid];
	}

	public virtual int GetNumPieces()
	{
		return numPieces;
	}

	/// <summary>
	/// Diagonals have ids too, because AddDoubledDiagonal extends edgePieceId along with
	/// edge2verts.
	/// </summary>
	public virtual int GetEdgePieceId(int eid)
	{
		Utils.Assert(eid < edgePieceId.Count);
		return edgePieceId[eid];
	}

	public virtual void Reset(Mesh2D _poly, List<int> _edge2verts, List<Vector2IdPair> _sortedVerts, PolyVertexNbors _nbors)
	{
		poly = _poly;
		edge2verts = _edge2verts;
		sortedVerts = _sortedVerts;
		nbors = _nbors;
		currSid = 0;
		// Every vertex must have exactly one incoming and one outgoing input edge. If there are
		// duplicates, the last one wins silently, and a missing one trips the asserts below.
		int numInputEdges = edge2verts.Count / 2;
		int numInputVerts = poly.pts.Length;
		vert2prevEdge = new List<int>(numInputVerts);
		vert2nextEdge = new List<int>(numInputVerts);
		vert2type = new List<string>(numInputVerts);
		for (int i = 0; i < numInputVerts; i++)
		{
			vert2prevEdge.Add(-1);
			vert2nextEdge.Add(-1);
			vert2type.Add("-");
		}
		for (int i = 0; i < numInputEdges; i++)
		{
			vert2nextEdge[edge2verts[2 * i + 0]] = i;
			vert2prevEdge[edge2verts[2 * i + 1]] = i;
		}
		for (int i = 0; i < numInputVerts; i++)
		{
			Utils.Assert(vert2nextEdge[i] != -1, ("vert " + i) + " does not have a next!");
			Utils.Assert(vert2prevEdge[i] != -1, ("vert " + i) + " does not have a prev!");
		}
		edgeHelper = new List<HelperInfo>(numInputEdges);
		edgePieceId = new List<int>(numInputEdges);
		for (int i = 0; i < numInputEdges; i++)
		{
			edgeHelper.Add(null);
			edgePieceId.Add(-1);
		}
		numPieces = 0;
	}

	public virtual Vector2 GetEdgeStart(int eid)
	{
		return poly.pts[edge2verts[2 * eid + 0]];
	}

	public virtual Vector2 GetEdgeEnd(int eid)
	{
		return poly.pts[edge2verts[2 * eid + 1]];
	}

	/// <summary>
	/// Among active edges, finds the one whose line has the smallest height above p at p.x. For
	/// example, edges at heights 5 and 3 with p.y=1 give the one at 3. An edge exactly at p.y does
	/// not count, and -1 means none was found.
	/// </summary>
	public virtual int FindEdgeAbove(Vector2 p)
	{
		int bestId = -1;
		float bestDist = 0;
		for (int i = 0; i < edgeHelper.Count; i++)
		{
			if (edgeHelper[i] != null)
			{
				float edgeY = Math2D.EvalLineAtX(GetEdgeStart(i), GetEdgeEnd(i), p.x);
				if (edgeY > p.y)
				{
					float distAbove = edgeY - p.y;
					if (bestId == -1 || distAbove < bestDist)
					{
						bestId = i;
						bestDist = distAbove;
					}
				}
			}
		}
		return bestId;
	}

	public virtual void DebugDrawActiveEdges(Color c, Color diagColor)
	{
		int i;
		i = 0;
		while (i < edgeHelper.Count)
		{
			if (edgeHelper[i] != null)
			{
				Debug.DrawLine(GetEdgeStart(i), GetEdgeEnd(i), c);
			}
			i++;
		}
		// Entries from the input edge count onward are diagonals added during the sweep.
		i = edgeHelper.Count;
		while (i < edge2verts.Count / 2)
		{
			Debug.DrawLine(GetEdgeStart(i), GetEdgeEnd(i), diagColor);
			i++;
		}
	}

	/// <summary>
	/// If both neighbors come before v in x-then-y order, v closes a region (END or MERGE). If both
	/// come after, v opens one (START or SPLIT). The orientation test IsLeftOfLine(vNext, vPrev, v)
	/// picks between each pair. If the neighbors are on opposite sides, the vertex is regular.
	/// </summary>
	public virtual VertType EvalVertType(int vid)
	{
		Vector2 v = poly.pts[vid];
		Vector2 vPrev = poly.pts[nbors.GetPrev(vid)];
		Vector2 vNext = poly.pts[nbors.GetNext(vid)];
		int prevComp = ProGeo.CompareByXThenY(vPrev, v);
		int nextComp = ProGeo.CompareByXThenY(vNext, v);
		// start or end
		if (prevComp == nextComp)
		{
			if (prevComp < 0)
			{
				if (Math2D.IsLeftOfLine(vNext, vPrev, v))
				{
					return VertType.END;
				}
				else
				{
					return VertType.MERGE;
				}
			}
			else
			{
				if (Math2D.IsLeftOfLine(vNext, vPrev, v))
				{
					return VertType.START;
				}
				else
				{
					return VertType.SPLIT;
				}
			}
		}
		else
		{
			// regular
			if (prevComp < 0)
			{
				return VertType.REGULAR_BOTTOM;
			}
			else
			{
				return VertType.REGULAR_TOP;
			}
		}
	}

	/// <summary>
	/// If the edge's helper is a MERGE vertex, joins it to otherVid with a doubled diagonal and
	/// returns the merge's bottom or top piece id. Otherwise it returns -1, and callers then use an
	/// edge's own piece id. An eid of -1 from FindEdgeAbove fails the second check and also returns
	/// -1.
	/// </summary>
	private int AddDiagonalIfMergeHelper(int eid, int otherVid, bool returnBot)
	{
		if (!Utils.Assert(eid < edgeHelper.Count, ("edgeId = " + eid + " edgeHelper.Count = ") + edgeHelper.Count))
		{
			// assert has already been logged
			return -1;
		}
		else
		{
			if (!Utils.Assert(eid >= 0, "edgeId = " + eid))
			{
				return -1;
			}
			else
			{
				if (edgeHelper[eid] != null && edgeHelper[eid].IsMerge())
				{
					HelperInfo helper = GetHelper(eid);
					Utils.Assert(helper.topPieceId != -1);
					Utils.Assert(helper.botPieceId != -1);
					AddDoubledDiagonal(helper.vid, otherVid, helper.topPieceId, helper.botPieceId);
					return !returnBot ? helper.topPieceId : helper.botPieceId;
				}
				else
				{
					return -1;
				}
			}
		}
	}

	private void AddDiagonalIfMergeHelper(int eid, int otherVid)
	{
		AddDiagonalIfMergeHelper(eid, otherVid, false);
	}

	/// <summary>
	/// An existing HelperInfo object is overwritten, not replaced. Any reference taken earlier from
	/// GetHelper sees the new values.
	/// </summary>
	private void SetHelper(int eid, int vid, VertType type, int topPid, int botPid)
	{
		HelperInfo helper = edgeHelper[eid];
		if (helper == null)
		{
			helper = new HelperInfo();
			edgeHelper[eid] = helper;
		}
		helper.vid = vid;
		helper.type = type;
		helper.topPieceId = topPid;
		helper.botPieceId = botPid;
	}

	private HelperInfo GetHelper(int eid)
	{
		return edgeHelper[eid];
	}

	private void DeactivateEdge(int eid)
	{
		edgeHelper[eid] = null;
	}

	/// <summary>
	/// Adds the diagonal twice, once in each direction: v1-&gt;v2 for the top piece and v2-&gt;v1
	/// for the bottom piece. Each piece can then keep its own directed boundary.
	/// </summary>
	private void AddDoubledDiagonal(int v1, int v2, int topPieceId, int botPieceId)
	{
		edge2verts.Add(v1);
		edge2verts.Add(v2);
		edge2verts.Add(v2);
		edge2verts.Add(v1);
		edgePieceId.Add(topPieceId);
		edgePieceId.Add(botPieceId);
	}

	/// <summary>
	/// Handles the vertex at sortedVerts[currSid] and moves on by one. It returns false when no
	/// vertex remains, including when it is called after the end. The verbose flag is not read.
	/// </summary>
	public virtual bool Step(bool verbose)
	{
		if (currSid >= sortedVerts.Count)
		{
			return false;
		}
		int currVid = sortedVerts[currSid].id;
		VertType v = EvalVertType(currVid);
		int currPrev = vert2prevEdge[currVid];
		int currNext = vert2nextEdge[currVid];
		int edgeAbove = -1;
		int otherPid = -1;
		int newTopId = -1;
		// A start vertex opens a new piece. Both of its edges get that piece, and the previous
		// edge becomes active with this vertex as helper.
		if (v == VertType.START)
		{
			vert2type[currVid] = "S";
			Utils.Assert(edgePieceId[currPrev] == -1);
			Utils.Assert(edgePieceId[currNext] == -1);
			numPieces = numPieces + 1;
			newTopId = numPieces - 1;
			SetHelper(currPrev, currVid, v, newTopId, newTopId);
			edgePieceId[currPrev] = newTopId;
			edgePieceId[currNext] = newTopId;
		}
		else
		{
			if (v == VertType.END)
			{
				vert2type[currVid] = "E";
				Utils.Assert(edgePieceId[currPrev] != -1);
				Utils.Assert(edgePieceId[currNext] != -1);
				if (GetHelper(currPrev) != null)
				{
					if (GetHelper(currPrev).IsMerge())
					{
						Utils.Assert(edgePieceId[currPrev] == GetHelper(currPrev).botPieceId);
						Utils.Assert(edgePieceId[currNext] == GetHelper(currPrev).topPieceId);
					}
				}
				// The previous edge must already be inactive here. Only the next edge still
				// carries a helper, which may be a pending merge to join.
				Utils.Assert(GetHelper(currPrev) == null);
				AddDiagonalIfMergeHelper(currNext, currVid);
				DeactivateEdge(currNext);
			}
			else
			{
				if (v == VertType.SPLIT)
				{
					vert2type[currVid] = "P";
					Utils.Assert(edgePieceId[currPrev] == -1);
					Utils.Assert(edgePieceId[currNext] == -1);
					edgeAbove = FindEdgeAbove(poly.pts[currVid]);
					Utils.Assert(edgeAbove != -1);
					HelperInfo aboveHelper = GetHelper(edgeAbove);
					Utils.Assert(aboveHelper.topPieceId != -1);
					Utils.Assert(aboveHelper.botPieceId != -1);
					Utils.Assert(aboveHelper.type != VertType.END);
					// Values are read from aboveHelper before SetHelper(edgeAbove, ...) overwrites
					// that same object. Reordering these lines would pass values that were already
					// replaced.
					if (aboveHelper.type == VertType.MERGE)
					{
						Utils.Assert(aboveHelper.topPieceId != aboveHelper.botPieceId);
						AddDoubledDiagonal(aboveHelper.vid, currVid, aboveHelper.topPieceId, aboveHelper.botPieceId);
						edgePieceId[currPrev] = aboveHelper.botPieceId;
						edgePieceId[currNext] = aboveHelper.topPieceId;
						SetHelper(edgeAbove, currVid, v, aboveHelper.topPieceId, aboveHelper.topPieceId);
						SetHelper(currPrev, currVid, v, edgePieceId[currPrev], edgePieceId[currPrev]);
					}
					else
					{
						// The edge above is the helper vertex's own previous edge. A new piece
						// takes the upper side, and the lower piece keeps its id below the split.
						if (vert2prevEdge[aboveHelper.vid] == edgeAbove)
						{
							Utils.Assert(aboveHelper.type == VertType.REGULAR_TOP || aboveHelper.type == VertType.START || aboveHelper.type == VertType.SPLIT);
							numPieces = numPieces + 1;
							newTopId = numPieces - 1;
							AddDoubledDiagonal(aboveHelper.vid, currVid, newTopId, aboveHelper.botPieceId);
							edgePieceId[edgeAbove] = newTopId;
							edgePieceId[currPrev] = aboveHelper.botPieceId;
							edgePieceId[currNext] = newTopId;
							SetHelper(edgeAbove, currVid, v, newTopId, newTopId);
							SetHelper(currPrev, currVid, v, edgePieceId[currPrev], edgePieceId[currPrev]);
						}
						else
						{
							Utils.Assert(aboveHelper.type == VertType.REGULAR_BOTTOM || aboveHelper.type == VertType.SPLIT);
							numPieces = numPieces + 1;
							newTopId = numPieces - 1;
							AddDoubledDiagonal(aboveHelper.vid, currVid, aboveHelper.topPieceId, newTopId);
							// In this branch the new id goes to the helper vertex's next edge, not
							// to edgeAbove.
							edgePieceId[vert2nextEdge[aboveHelper.vid]] = newTopId;
							edgePieceId[currPrev] = newTopId;
							edgePieceId[currNext] = aboveHelper.topPieceId;
							SetHelper(edgeAbove, currVid, v, aboveHelper.topPieceId, aboveHelper.topPieceId);
							SetHelper(currPrev, currVid, v, edgePieceId[currPrev], edgePieceId[currPrev]);
						}
					}
				}
				else
				{
					if (v == VertType.MERGE)
					{
						vert2type[currVid] = "M";
						Utils.Assert(edgePieceId[currPrev] != -1);
						Utils.Assert(edgePieceId[currNext] != -1);
						Utils.Assert(edgePieceId[currPrev] != edgePieceId[currNext]);
						Utils.Assert(GetHelper(currPrev) == null);
						// The next edge ends here. If a merge was pending on it, the diagonal's
						// bottom piece becomes the piece below this merge.
						otherPid = AddDiagonalIfMergeHelper(currNext, currVid, true);
						DeactivateEdge(currNext);
						if (otherPid == -1)
						{
							otherPid = edgePieceId[currNext];
						}
						edgeAbove = FindEdgeAbove(poly.pts[currVid]);
						// A pending merge on the edge above gives the top piece. Without one, the
						// previous edge's piece is used. The new helper keeps both ids so that a
						// later vertex can join this merge.
						newTopId = AddDiagonalIfMergeHelper(edgeAbove, currVid, false);
						if (newTopId == -1)
						{
							newTopId = edgePieceId[currPrev];
						}
						SetHelper(edgeAbove, currVid, v, newTopId, otherPid);
					}
					else
					{
						if (v == VertType.REGULAR_TOP)
						{
							vert2type[currVid] = "T";
							Utils.Assert(edgePieceId[currPrev] == -1);
							Utils.Assert(edgePieceId[currNext] != -1);
							// At a top vertex the next edge ends and the previous edge starts. The
							// previous edge takes the piece the next edge had, or the bottom piece
							// of a merge closed here.
							otherPid = AddDiagonalIfMergeHelper(currNext, currVid, true);
							DeactivateEdge(currNext);
							if (otherPid == -1)
							{
								otherPid = edgePieceId[currNext];
							}
							edgePieceId[currPrev] = otherPid;
							SetHelper(currPrev, currVid, v, otherPid, otherPid);
						}
						else
						{
							if (v == VertType.REGULAR_BOTTOM)
							{
								vert2type[currVid] = "B";
								Utils.Assert(edgePieceId[currPrev] != -1);
								Utils.Assert(edgePieceId[currNext] == -1);
								Utils.Assert(GetHelper(currPrev) == null);
								Utils.Assert(GetHelper(currNext) == null);
								// A bottom vertex does not activate its own edges. It only becomes
								// the helper of the edge above it and passes the piece to its next
								// edge.
								edgeAbove = FindEdgeAbove(poly.pts[currVid]);
								otherPid = AddDiagonalIfMergeHelper(edgeAbove, currVid, false);
								if (otherPid == -1)
								{
									otherPid = edgePieceId[currPrev];
								}
								edgePieceId[currNext] = otherPid;
								SetHelper(edgeAbove, currVid, v, otherPid, otherPid);
							}
						}
					}
				}
			}
		}
		// Adds the step index to the label, for example "T" at step 4 becomes "T-4".
		vert2type[currVid] = vert2type[currVid] + ("-" + currSid);
		currSid++;
		return currSid < sortedVerts.Count;
	}

	public virtual bool Step()
	{
		return Step(false);
	}

	/// <summary>
	/// Colors cycle through eight values, so piece 9 is drawn green like piece 1. Each edge also
	/// gets a small triangle offset 0.2 toward PerpCCW of its direction. The two halves of a
	/// doubled diagonal therefore show on opposite sides.
	/// </summary>
	public virtual void DebugDrawState()
	{
		Color[] cols = new Color[] { Color.red, Color.green, Color.blue, Color.white, Color.black, Color.yellow, Color.cyan, Color.magenta };
		for (int pieceId = 0; pieceId < GetNumPieces(); pieceId++)
		{
			for (int i = 0; i < edge2verts.Count / 2; i++)
			{
				if (GetEdgePieceId(i) != pieceId)
				{
					continue;
				}
				Color c = cols[pieceId % cols.Length];
				int ia = edge2verts[2 * i + 0];
				int ib = edge2verts[2 * i + 1];
				Vector2 a = poly.pts[ia];
				Vector2 b = poly.pts[ib];
				Vector2 mid = (a + b) / 2f + Math2D.PerpCCW((b - a).normalized) * 0.2f;
				Debug.DrawLine(a, b, c);
				Debug.DrawLine(mid, a, c);
				Debug.DrawLine(mid, b, c);
			}
		}
	}
}
