using UnityEngine;
using System.Collections.Generic;

public class DebugTriangulate : MonoBehaviour {
	public Mesh2D polys;
	MonotoneDecomposition md; // for debugging purposes
	/// <summary>
	/// Edge e is (edge2verts[2e], edge2verts[2e+1]), so edge 3 uses entries 6 and 7.
	/// </summary>
	public List<int> edge2verts = new List<int>(); // e.g. edge 3 = (verts[e*2], verts[e*2+1]). for debugging only
	public List<Vector2IdPair> sortedVerts = new List<Vector2IdPair>();
	public PolyVertexNbors nbors = new PolyVertexNbors();
	public bool isDone = true; // global polygonization
	
	
	public virtual void Reset(Mesh2D _mesh, bool isClockwise) {
		polys = _mesh;
		int nverts = polys.GetNumVertices();
		
		// copy edges as int pairs. 
		nbors.Reset(polys, isClockwise);

		edge2verts.Clear();
		// Each vertex contributes one edge to its next neighbour, so edge i starts at vertex i.
		for(int i=0; i<nverts; ++i)
		{
			edge2verts.Add(i);
			edge2verts.Add(nbors.GetNext(i));
		}
		
		// set up sorted vertices
		sortedVerts.Clear();
		for(int i=0; i<polys.GetNumVertices(); ++i)
		{
			var p = new Vector2IdPair();
			p.v = polys.pts[i];
			p.id = i;
			sortedVerts.Add(p);
		}
		// Vertices are sorted by x, and id keeps the original index for lookups into polys.
		sortedVerts.Sort(Vector2IdPair.CompareByX);
		
		
		md = new MonotoneDecomposition();
		md.Reset(polys, edge2verts, sortedVerts, nbors);
		isDone = false;
		Debug.Log("debugging polys with " + nverts + " verts");
	}
	
	public virtual void Update () {
		
		if(md != null)
		{
			if(Input.GetButtonDown("DebugNext"))
			{
				// After finishing, the next press restarts with isClockwise false, whatever the
				// last Reset used.
				if(isDone) Reset(polys, false);
				Debug.Log("Stepping");
				// Step returns true while work remains.
				isDone = !md.Step(true);
				Debug.Log("is done = " + isDone);
			}
			

			// draw polygon (in case monotone decomp decides to draw stuff)
			polys.DebugDraw(Color.green, 0.0f);
			
			md.DebugDrawActiveEdges(Color.red, Color.yellow);
		}
	}
}
