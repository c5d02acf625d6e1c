using UnityEngine;
using System;
using System.Collections.Generic;

public class ProGeo : MonoBehaviour {
	[NonSerialized]
	public static int s_debugSweepStep;

	public static void Stroke2D(Vector2[] ctrlPts, float[] ctrlPtTexVs, int firstCtrl, int lastCtrl, bool isLoop, float width, MeshBuffer mesh, int firstVert, int firstTri) {
		if (lastCtrl <= firstCtrl) {
			Debug.LogError("need at least 2 points to build stroke geometry!");
			return;
		}

		var numCtrlPts = lastCtrl - firstCtrl + 1;
		var halfW = width / 2.0f;
		var numLineSegs = isLoop ? numCtrlPts : (numCtrlPts - 1);
		var numStrokeQuads = 2*numLineSegs;
		// Each control point owns two vertices: the +normal side with u=0 at the even slot and the
		// -normal side with u=1 at the odd slot.
		if (firstVert + 2*numCtrlPts > mesh.vertices.Length) {
			Debug.LogError("not enough vertices allocated in mesh for "+numCtrlPts+" control points!");
			return;
		}
		// numStrokeQuads counts triangles, two per segment, and firstTri is a triangle index, so
		// indices start at 3*firstTri. An open stroke of 4 points has 3 segments, 6 triangles and
		// 18 indices.
		if (3*(firstTri + numStrokeQuads) > mesh.triangles.Length) {
			Debug.LogError("not enough triangle space allocated in mesh for "+numCtrlPts+" control points!");
			return;
		}

		Vector2 startPt, nextPt, lineVec;
		Vector2 startN;
		if (!isLoop) {
			// make end caps first, right then left
			startPt = ctrlPts[firstCtrl];
			nextPt = ctrlPts[firstCtrl+1];
			lineVec = nextPt - startPt;
			startN = Math2D.PerpCCW(lineVec).normalized;

			mesh.vertices[firstVert+0] = startPt + startN*halfW;
			mesh.vertices[firstVert+1] = startPt - startN*halfW;
			var v = ctrlPtTexVs[firstCtrl];
			mesh.uv[firstVert+0] = new Vector2(0.0f, v);
			mesh.uv[firstVert+1] = new Vector2(1.0f, v);
		}

		// connect incoming line with its perpendicular from end, 
		// and outgoing line with its perpendicular from start.
		// maintain a constant width by computing the hypotenuse
		// of the triangle formed by the average of the vectors

		int start = isLoop ? firstCtrl : firstCtrl+1;
		int end = isLoop ? (lastCtrl+1) : lastCtrl;
		for (int i = start; i<end; i++) {
			// Adding numCtrlPts before the modulo keeps the index non-negative, so for a loop the
			// point before firstCtrl wraps to lastCtrl.
			var prevPt = ctrlPts[firstCtrl + (numCtrlPts + i-firstCtrl-1) % numCtrlPts];
			var currPt = ctrlPts[i];
			var nextPt2 = ctrlPts[firstCtrl + (i-firstCtrl+1)              % numCtrlPts];

			lineVec = currPt - prevPt;
			var nextLineVec = nextPt2 - currPt;
			var incomingN = Math2D.PerpCCW(lineVec.normalized);
			var outgoingN = Math2D.PerpCCW(nextLineVec.normalized);

			// Miter joint: the offset grows as 1/cos of half the turn, so the stroke width stays
			// constant. A 90 degree turn gives halfAngle 45 degrees and w = halfW*1.414.
			var halfAngle = 0.5f * Mathf.Acos(Vector2.Dot(incomingN, outgoingN));
			var cosHalfAngle = Mathf.Cos(halfAngle);
			var w = halfW;
			var n = ((incomingN + outgoingN) * 0.5f).normalized;
			// Near a full reversal the cosine nears zero, so w stays halfW instead of growing
			// without bound.
			if (cosHalfAngle >= 0.0000001f) {
				w = halfW / cosHalfAngle;
			}
			var vertId = firstVert + 2*(i-firstCtrl) + 0;
			mesh.vertices[vertId] = currPt + n*w;
			mesh.vertices[vertId+1] = currPt - n*w;
			var v = ctrlPtTexVs[i];
			mesh.uv[vertId] = new Vector2(0.0f, v);
			mesh.uv[vertId+1] = new Vector2(1.0f, v);
		}

		if (!isLoop) {
			// last 2 verts made above
			// make end caps last, right then left
			startPt = ctrlPts[lastCtrl-1];
			nextPt = ctrlPts[lastCtrl];
			lineVec = nextPt - startPt;
			startN = Math2D.PerpCCW(lineVec).normalized;

			// The ends are square, using the perpendicular of the last segment. The loop above
			// never writes lastCtrl when the stroke is open.
			mesh.vertices[firstVert+2*numCtrlPts-2] = nextPt + startN*halfW;
			mesh.vertices[firstVert+2*numCtrlPts-1] = nextPt - startN*halfW;
			var v = ctrlPtTexVs[lastCtrl];
			mesh.uv[firstVert+2*numCtrlPts-2] = new Vector2(0.0f, v);
			mesh.uv[firstVert+2*numCtrlPts-1] = new Vector2(1.0f, v);
		}

		// connect all incoming and outgoing stroke edges with two
		// triangles making a quad

		var i2 = 0;
		for (; i2<numCtrlPts-1; i2++) {
			// quad of LineSeg2D: (2*i+0, 2*i+2, 2*i+1, 2*i+3)
			// triangles:
			//   ( 2*i+0, 2*i+2, 2*i+1 )
			//   ( 2*i+1, 2*i+2, 2*i+3 )
			mesh.triangles[3*firstTri + 6*i2 + 0] = firstVert + 2*i2 + 0;
			mesh.triangles[3*firstTri + 6*i2 + 1] = firstVert + 2*i2 + 2;
			mesh.triangles[3*firstTri + 6*i2 + 2] = firstVert + 2*i2 + 1;
			mesh.triangles[3*firstTri + 6*i2 + 3] = firstVert + 2*i2 + 1;
			mesh.triangles[3*firstTri + 6*i2 + 4] = firstVert + 2*i2 + 2;
			mesh.triangles[3*firstTri + 6*i2 + 5] = firstVert + 2*i2 + 3;
		}
		if (isLoop) {
			// quad of LineSeg2D: (2*i+0, 0+0, 2*i+1, 0+1)
			// triangles:
			//   ( 2*i+0, 0+0, 2*i+1 )
			//   ( 2*i+1, 0+1, 0+3 )
			i2 = numCtrlPts-1;
			// The closing quad uses vertices 0 and 1 as its far pair, joining the last pair back
			// to the first.
			mesh.triangles[3*firstTri + 6*i2 + 0] = firstVert + 2*i2 + 0;
			mesh.triangles[3*firstTri + 6*i2 + 1] = firstVert + 0   + 0;
			mesh.triangles[3*firstTri + 6*i2 + 2] = firstVert + 2*i2 + 1;
			mesh.triangles[3*firstTri + 6*i2 + 3] = firstVert + 2*i2 + 1;
			mesh.triangles[3*firstTri + 6*i2 + 4] = firstVert + 0   + 0;
			mesh.triangles[3*firstTri + 6*i2 + 5] = firstVert + 0   + 1;
		}
	}

	public static void DebugTriangle(Vector3 p0, Vector3 p1, Vector3 p2, Color c) {
		Debug.DrawLine(p0, p1, c);
		Debug.DrawLine(p1, p2, c);
		Debug.DrawLine(p2, p0, c);
	}

	/**
	 * Clip polygon by splitting edges by line 'l0-l1'. 
	 * If keepRight is true, the right side of the line is the clip mask.
	 **/
	public static UnityScript.Lang.Array ClipByLine(Vector2[] pts, Vector2 l0, Vector2 l1, bool keepRight) {
		var len = pts.Length;
		if (!keepRight) {
			var tmp = l0;
			l0 = l1;
			l1 = tmp;
		}
		var l = (l1 - l0).normalized;
		// The negated CCW perpendicular points to the right of l0->l1. Points with a positive dot
		// are the ones output. Swapping the ends above flips that side.
		var signedPerp = ((-1) * Math2D.PerpCCW(l)).normalized ;

		var outsideMask = new bool[len];
		for (var i = 0; i < len; i++) {
			var ptVec = (pts[i] - l0).normalized;
			// Points on the line, including l0 itself whose vector normalizes to zero, give dot 0
			// and are not output.
			outsideMask[i] = (Vector2.Dot(ptVec, signedPerp) > 0) ? true : false;
		}

		var doLerpMask = new bool[len];
		for (var i = 0; i < len; i++) {
			// Edge i runs from point i to point i+1, wrapping at the end. It needs an intersection
			// only when its ends lie on different sides.
			if (outsideMask[i] != outsideMask[(i+1)%len]) {
				doLerpMask[i] = true;
			}
			else {
				doLerpMask[i] = false;
			}
		}

		var newPts = new UnityScript.Lang.Array();
		// Each kept point is followed by its edge's crossing point, so the clipped outline keeps
		// the input order.
		for (var i = 0; i < len; i++) {
			if (outsideMask[i]) {
				newPts.Push(pts[i]);
			}

			if (doLerpMask[i]) {
				var p = pts[i];
				var q = pts[(i+1) % len];

				var intersection = Math2D.Intersect2DLines(l0, l1, p, q);

				newPts.Push(intersection);
			}
		}

		return newPts;
	}

	public static int CompareByXThenY(Vector2 a, Vector2 b) {
		if (a.x != b.x)
			return Mathf.RoundToInt( Mathf.Sign(a.x - b.x));
		else
			return Mathf.RoundToInt( Mathf.Sign(a.y - b.y));
	}

	public static void TriangulateSimplePolygon(Mesh2D poly, Mesh mesh, bool isClockwise) {
		var debugNextPress = Input.GetButtonDown("DebugNext");

		var polyVertCount = poly.GetNumVertices();

		var currEid = -1;
		var vertsNbor = new PolyVertexNbors();
		vertsNbor.Reset(poly, isClockwise);

		var edge2verts = new List<int>();
		for (var i = 0; i < polyVertCount; i++) {
			edge2verts.Add(i);
			edge2verts.Add(vertsNbor.GetNext(i));
		}

		// sweep
		// step 1. sort verts
		var verts = new List<Vector2IdPair>();
		for (var i = 0; i < poly.GetNumVertices(); i++) {
			var pair = new Vector2IdPair();
			pair.v = poly.pts[i];
			pair.id = i;
			verts.Add(pair);
		}
		verts.Sort(Vector2IdPair.CompareByX);
		if (debugNextPress) {
			var str = string.Empty;
			for (var i = 0; i < verts.Count; i++) {
				str += verts[i].v + " ";
			}
			Debug.Log(str);
		}
		
		if (Input.GetButtonDown("DebugPrev"))
			s_debugSweepStep--;
		else if (Input.GetButtonDown("DebugNext"))
			s_debugSweepStep++;

		var sweepCount = 0;
		// step 2. split
		var monotone = new MonotoneDecomposition();
		monotone.Reset(poly, edge2verts, verts, vertsNbor);
		while (monotone.Step()) {
			if (sweepCount == s_debugSweepStep) {
				monotone.DebugDrawState();
				if (Input.GetButtonDown("DebugReset"))
					Debug.Log("debug me");
			}

			sweepCount++;
		}
		if (s_debugSweepStep == -1)
			monotone.DebugDrawState();

		// step 3: triangulate

		var finalTris = new List<TriIndices>();

		// edgeCount is read after the sweep, so it includes any entries added to edge2verts during
		// it.
		var edgeCount = edge2verts.Count / 2;
		var edgeIsVisited = new bool[edgeCount];
		currEid = 0;
		for (var i = 0; i < polyVertCount; i++)
			edgeIsVisited[i] = false;

		var eid0 = 0;

		// Faces are only started from polygon edges, whose ids equal their source vertex ids. The
		// walk itself may follow any edge of the same piece.
		while (eid0 < polyVertCount) {

			// find next un-visited face
			while (eid0 < polyVertCount && edgeIsVisited[eid0])
				eid0 += 1;
			if (eid0 >= polyVertCount) {
				break;
			}

			var currFaceEids = new List<int>();
			currFaceEids.Add(eid0);

			currEid = eid0; 
			var innerLoopClosed = false;
			while (true) {
				if (currEid == -1)
					break;

				// mark curr edge visited
				edgeIsVisited[currEid] = true;

				var dest = edge2verts[2 * currEid + 1];

				// find next edge sharing dest
				var faceStep = -1;
				var isFacesClosed = false;
				for (var i = 0; i < edgeCount; i++) {
					var src = edge2verts[2 * i];

					// The next edge must belong to the same piece and start where the current edge
					// ends. Reaching eid0 again closes the face.
					if (monotone.GetEdgePieceId(i) != monotone.GetEdgePieceId(currEid))
						continue;

					if (src != dest)
						continue;

					if (i == eid0) {
						isFacesClosed = true;
						break;
					}

					if (edgeIsVisited[i])
						continue;

					faceStep = i;
					break;
				}

				if (isFacesClosed)
					break;
				// A missing continuation aborts before the mesh is touched.
				if (
					!Utils.Assert(faceStep != -1, 
						"Could not find a closed edge-loop for starting edge currEid="+currEid+". "+
						"Are you sure the polygon is non-self-intersecting?"))
					return;

				currFaceEids.Add(faceStep);
				currEid = faceStep;
			}

			TriangulateMonotonePolygon( 
				verts, 
				edge2verts, 
				currFaceEids, 
				finalTris);
		}

		// create unity mesh
		var tmpVerts = new Vector3[poly.GetNumVertices()];
		var tmpTris = new int[3*finalTris.Count];
		for (var i = 0; i < poly.GetNumVertices(); i++)
			tmpVerts[i] = poly.pts[i];
		for (var i = 0; i < finalTris.Count; i++) {
			// Swapping slots 1 and 2 reverses the winding written to the Unity mesh.
			tmpTris[3*i+0] = finalTris[i].verts[0];
			tmpTris[3*i+1] = finalTris[i].verts[2];
			tmpTris[3*i+2] = finalTris[i].verts[1];
		}

		// Triangles are cleared first, so the new vertex array is never checked against indices
		// from the old one.
		mesh.triangles = null;
		mesh.vertices = tmpVerts;
		mesh.triangles = tmpTris;

		var uvs = new Vector2[poly.GetNumVertices()];
		for (var i = 0; i < uvs.Length; i++) {
			// UVs are the xy positions themselves.
			uvs[i] = tmpVerts[i];
		}
		mesh.uv = uvs;

		mesh.RecalculateBounds();
	}

	/**
	 * InputParams:
	 * - verts
	 * - edgeList
	 * - pieceEdges
	 *
	 * """ Function gets called for each monotone polygon which we found in step 2. Each polygon
	 * is passed to this function with the list mOutputPieceEdges which contains the edges of the
	 * currently handled piece of the polygon. There may be polygons consisting only of one single
	 * triangle from the previous steps. As this assignment is supposed to generate a triangulated
	 * polygon based on an arbitrary (convex or concave) non-self-intersecting polygon, you need
	 * only to compare if there is an intersection between the left and the right edge of the monotone
	 * polygon and ignore the segments without intersections """
	 */
	public static void TriangulateMonotonePolygon(
		List<Vector2IdPair> sortedVerts,
		List<int> edge2verts, 
		List<int> pieceEdges,
		List<TriIndices> tris
		) {
		var i = 0;

		var nbors = new PolyVertexNbors();
		nbors.Reset(sortedVerts.Count, edge2verts, pieceEdges);

		// Two points can not give us a triangle, therefore we add the first two points, which
		// are part of the monotone piece, directly to the stack and return the last never 
		// returned index aka. continue with the next point - remember we already sorted the 
		// points
		var iStack = new Stack<int>();
		i = 0;
		// The stack holds indices into sortedVerts, not vertex ids. It is seeded with the first
		// two vertices of this piece in sorted order. The piece must have at least two.
		for (; iStack.Count < 2; ++i) {
			if (nbors.IsUsed(sortedVerts[i].id)) {
				iStack.Push(i);
			}
		}

		// continue with the next point i
		for (; i < sortedVerts.Count; i++) {
			var currVId = sortedVerts[i].id;
			var thisPt = sortedVerts[i].v;

			if (!nbors.IsUsed(currVId)) {
				continue;
			}

			var topStackI = iStack.Peek();
			var topVId = sortedVerts[topStackI].id;
			// Same chain: triangles are cut from the stack top while the turn test passes on that
			// chain's side. The first failing turn puts everything back and stops.
			if (nbors.AreNeighbors(currVId, topVId)) {
				// The chain is identified by whether the stack top is the previous neighbour of
				// the current vertex.
				var currIsPrevTopNbor = (nbors.GetPrev(currVId) == topVId);
				while (iStack.Count > 0) {
					var topStackI2 = iStack.Pop();
					var topVId2 = sortedVerts[topStackI2].id;
					if (iStack.Count == 0) {
						iStack.Push(topStackI2);
						iStack.Push(i);
						break;
					}

					// pop
					var topTmp = iStack.Pop();
					var topTmpId = sortedVerts[topTmp].id;
										
					var topV = sortedVerts[topStackI2].v;
					var topVi = sortedVerts[topTmp].v;
					TriIndices newTri = null;
					if (currIsPrevTopNbor) {
						//------
						// Test for right facing triangle
						//------
						if (Math2D.IsRightOfLine(topV, topVi, thisPt)) {
							newTri = new TriIndices();
							newTri.verts[0] = currVId;
							newTri.verts[1] = topTmpId;
							newTri.verts[2] = topVId2;
						}
					}
					else {
						// left facing test
						if (Math2D.IsLeftOfLine(topV, topVi, thisPt)) {
							newTri = new TriIndices();
							newTri.verts[0] = currVId;
							newTri.verts[1] = topVId2;
							newTri.verts[2] = topTmpId;
						}
					}

					if (newTri != null) {
						tris.Add(newTri);
						iStack.Push(topTmp);
					}
					else {
						iStack.Push(topTmp);
						iStack.Push(topStackI2);
						iStack.Push(i);
						break;
					}
				}
			}
			// separate case
			else {
				// Opposite chain: a fan is cut between the current vertex and each consecutive
				// stack pair, emptying the stack. Collinear pairs add no triangle.
				while (iStack.Count > 0) {
					var topStackI2 = iStack.Pop();
					if (iStack.Count == 0) {
						break;
					}
					var topVId2 = sortedVerts[topStackI2].id;

					// pop
					var topTmp = iStack.Pop();
					var topTmpId = sortedVerts[topTmp].id;
										
					var topV = sortedVerts[topStackI2].v;
					var topVi = sortedVerts[topTmp].v;
					var newTri = new TriIndices();
					if (Math2D.IsRightOfLine(topV, topVi, thisPt)) {
						newTri.verts[0] = currVId;
						newTri.verts[1] = topTmpId;
						newTri.verts[2] = topVId2;

						// for right facing pts
						tris.Add(newTri);
					}
					else if (Math2D.IsLeftOfLine(topV, topVi, thisPt)) {
						newTri.verts[0] = currVId;
						newTri.verts[1] = topVId2;
						newTri.verts[2] = topTmpId;

						// for left facing pts
						tris.Add(newTri);
					}

					iStack.Push(topTmp);
				}
				// The stack restarts with the old top and the current vertex.
				iStack.Push(topStackI);
				iStack.Push(i);
			}
		}
	}

	public static void BuildBeltMesh(Mesh2D poly, float zMin, float zMax, bool normalPointingRight, Mesh mesh) {
		BuildBeltMesh(poly.pts, poly.edgeA, poly.edgeB, zMin, zMax, normalPointingRight, mesh);
	}

	/**
	 * Given a set of vert positions/identifiers along with edge restrictions
	 * for those verts, makes a mesh that spans linearly along the xy positions
	 * of those points with a linear belt along the z axis defined by zMin/Max.
	 */
	public static void BuildBeltMesh(
		Vector2[] pts, 
		int[] edgeA, 
		int[] edgeB, 
		float zMin,
		float zMax,
		bool normalPointingRight,
		Mesh mesh)
	{
		if (pts == null) {
			mesh.Clear();
			return;
		}

		var count = pts.Length;

		// each original polygon point makes two belt verts
		var beltVerts = new Vector3[2*count];
		for (var i = 0; i < count; i++) {
			var v = pts[i];
			beltVerts[2*i+0] = new Vector3(v.x, v.y, zMin);
			beltVerts[2*i+1] = new Vector3(v.x, v.y, zMax);
		}

		// each edge has two triangles
		var nTris = 2*edgeA.Length;
		var beltTris = new int[nTris*3];

		// the indices of the original callee provided points were reserved
		// and those triangles were added before ours in the mesh triangles list,
		// but that is the responsibility of the callee to manage, not us.
		for (var i = 0; i < edgeA.Length; i++) {
			var pt0 = edgeA[i];
			var pt1 = edgeB[i];
			// Both branches build the same quad with opposite winding, which flips the normals
			// computed below.
			if (normalPointingRight) {
				beltTris[6*i+0] = 2*pt0+0;
				beltTris[6*i+1] = 2*pt1+0;
				beltTris[6*i+2] = 2*pt0+1;
				
				beltTris[6*i+3] = 2*pt1+0;
				beltTris[6*i+4] = 2*pt1+1;
				beltTris[6*i+5] = 2*pt0+1;
			}
			else {
				beltTris[6*i+0] = 2*pt0+0;
				beltTris[6*i+1] = 2*pt0+1;
				beltTris[6*i+2] = 2*pt1+0;
				
				beltTris[6*i+3] = 2*pt1+0;
				beltTris[6*i+4] = 2*pt0+1;
				beltTris[6*i+5] = 2*pt1+1;
			}
		}

		mesh.triangles = null;
		mesh.vertices = beltVerts;
		// UVs are all zero, sized to match the vertices.
		mesh.uv = new Vector2[2*count];

		mesh.triangles = beltTris;
		mesh.RecalculateNormals();
	}
}
