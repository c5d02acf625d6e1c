/*
 * Checks the 2D geometry helpers against hand-worked numbers: Mesh2D editing (Reflect, Append,
 * GetEdgeLoop), ProGeo triangulation, stroking, belt building and clipping, and the Math2D and
 * Bounds2D utilities. Loop builds closed test polygons, EdgeArea gives the shoelace area used as
 * the reference for reflected and triangulated shapes, TriAreas sums the output triangles, and
 * HasEdge looks for directed edges within 1e-3.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Check;

public class GeometryTests
{
	static Vector2 V (float x, float y) { return new Vector2(x, y); }

	// a closed loop through the points in order (counter-clockwise in y-up for a positive area)
	static Mesh2D Loop (params float[] xy) {
		// Integer division drops an odd trailing coordinate; edge i runs from point i to (i+1)%n,
		// so for four points the last edge is 3→0 and closes the loop.
		int n = xy.Length / 2;
		Mesh2D m = new Mesh2D();
		m.pts = new Vector2[n]; m.edgeA = new int[n]; m.edgeB = new int[n];
		for (int i = 0; i < n; i++) {
			m.pts[i] = V(xy[2 * i], xy[2 * i + 1]);
			m.edgeA[i] = i; m.edgeB[i] = (i + 1) % n;
		}
		return m;
	}

	static float Cross (Vector2 a, Vector2 b) { return a.x * b.y - a.y * b.x; }

	// signed area enclosed by the edges (positive: counter-clockwise)
	static float EdgeArea (Mesh2D m) {
		// Shoelace sum over edges, so it also works for several appended loops. Square
		// 0,0/4,0/4,4/0,4 gives crosses 0+16+16+0 = 32, halved to 16.
		float a = 0;
		for (int e = 0; e < m.GetNumEdges(); e++)
			a += Cross(m.GetEdgeStart(e), m.GetEdgeEnd(e));
		return a / 2;
	}

	// signed areas of the triangles
	static List<float> TriAreas (Vector3[] v, int[] t) {
		List<float> areas = new List<float>();
		// Steps three indices at a time and ignores a trailing partial triangle; the Vector3 to
		// Vector2 casts drop z.
		for (int i = 0; i + 2 < t.Length; i += 3)
			areas.Add(Cross((Vector2)(v[t[i + 1]] - v[t[i]]), (Vector2)(v[t[i + 2]] - v[t[i]])) / 2);
		return areas;
	}


	/// <summary>
	/// Matches direction too: an edge from b to a does not count as a to b.
	/// </summary>
	static bool HasEdge (Mesh2D m, float ax, float ay, float bx, float by) {
		for (int e = 0; e < m.GetNumEdges(); e++)
			if (Vector2.Distance(m.GetEdgeStart(e), V(ax, ay)) < 1e-3f && Vector2.Distance(m.GetEdgeEnd(e), V(bx, by)) < 1e-3f)
				return true;
		return false;
	}

	[Fact]
	public void ReflectKeepsOneSideAndMirrorsIt () {
		// right of the upward line x=1: the square's right part and its image, cut edges meeting on the line
		Mesh2D right = Loop(0, 0, 4, 0, 4, 4, 0, 4);
		// Keeping x ≥ 1 leaves a 3×4 part, and its mirror fills x from -2 to 1. That gives points
		// at x = -2, 1 and 4 along both y = 0 and y = 4: six vertices and 24 units of area.
		right.Reflect(V(1, 0), V(1, 1), true);
		Assert.Equal(6, right.GetNumVertices());
		Assert.Equal(24, EdgeArea(right), 3);
		Assert.True(HasEdge(right, 4, 0, 4, 4) && HasEdge(right, -2, 4, -2, 0));
		Assert.True(HasEdge(right, -2, 0, 1, 0) && HasEdge(right, 1, 0, 4, 0));
		// The loop from edge 0 has all six edges, so the kept part and its image join into one
		// loop rather than two.
		Assert.Equal(6, right.GetEdgeLoop(0).Count);
		// the left side instead
		Mesh2D left = Loop(0, 0, 4, 0, 4, 4, 0, 4);
		// The kept 1×4 strip plus its mirror give area 8. The image of (0,4)→(0,0) appears as
		// (2,0)→(2,4), so the default image runs reversed and the winding stays positive.
		left.Reflect(V(1, 0), V(1, 1), false);
		Assert.Equal(8, EdgeArea(left), 3);
		Assert.True(HasEdge(left, 2, 0, 2, 4) && HasEdge(left, 0, 4, 0, 0));
		// mirrored orientation: the image runs from (1,0) to (1,4) as the kept part does
		Mesh2D mirrored = Loop(0, 0, 4, 0, 4, 4, 0, 4);
		// With the fourth argument the image's edges are the plain mirrors of the kept ones, such
		// as (1,0)→(4,0) becoming (1,0)→(-2,0).
		mirrored.Reflect(V(1, 0), V(1, 1), true, true);
		Assert.Equal(6, mirrored.GetNumEdges());
		Assert.True(HasEdge(mirrored, 1, 0, -2, 0) && HasEdge(mirrored, -2, 0, -2, 4) && HasEdge(mirrored, -2, 4, 1, 4));
	}

	[Fact]
	public void ReflectDropsAPointOnTheLine () {
		// the tip (0,0) lies on the line x=0: it goes, and both its edges are cut on the line
		Mesh2D tri = Loop(0, 0, 4, -2, 4, 2);
		// The triangle has base 4 and height 4, so area 8, and its mirror adds another 8 for 16.
		tri.Reflect(V(0, -5), V(0, 5), true);
		Assert.Equal(6, tri.GetNumVertices());
		Assert.Equal(16, EdgeArea(tri), 2);
		foreach (Vector2 p in tri.pts)
			Assert.True(Mathf.Abs(p.x) < 1e-3f || Mathf.Abs(Mathf.Abs(p.x) - 4) < 1e-3f, "stray point " + p);
		Assert.Equal(6, tri.GetEdgeLoop(0).Count);
	}

	[Fact]
	public void AppendOffsetsIndicesAndGetEdgeLoopFollowsOneLoop () {
		// an open line of 3 points and 2 edges, then a loop of 3 and a loop of 4
		Mesh2D m = new Mesh2D();
		// The second mesh's indices shift by 3 and the third's by 6, giving edges 3→4→5→3 and
		// 6→7→8→9→6.
		m.Append(new Mesh2D { pts = new Vector2[] { V(9, 0), V(9, 1), V(9, 2) }, edgeA = new int[] { 0, 1 }, edgeB = new int[] { 1, 2 } });
		m.Append(Loop(0, 0, 1, 0, 1, 1));
		m.Append(Loop(5, 5, 6, 5, 6, 6, 5, 6));
		Assert.Equal(10, m.GetNumVertices());
		Assert.Equal(new int[] { 0, 1, 3, 4, 5, 6, 7, 8, 9 }, m.edgeA);
		Assert.Equal(new int[] { 1, 2, 4, 5, 3, 7, 8, 9, 6 }, m.edgeB);
		// The argument and the result are edge indices. Edge 6 is (7,8), and the walk continues
		// until it returns, ending at edge 5, which is (6,7).
		Assert.Equal(new List<int> { 6, 7, 8, 5 }, m.GetEdgeLoop(6));
		Assert.Equal(new List<int> { 3, 4, 2 }, m.GetEdgeLoop(3));
	}

	/// <summary>
	/// A simple polygon of n points must give n vertices and n-2 triangles, each with negative
	/// signed area under Cross. Their magnitudes must sum to the polygon's area.
	/// </summary>
	static void AssertTriangulates (Mesh2D poly, float area) {
		Assert.Equal(area, EdgeArea(poly), 2);
		Mesh mesh = new Mesh();
		Assert.DoesNotContain("ERROR", Errors(() => ProGeo.TriangulateSimplePolygon(poly, mesh, false)));
		Assert.Equal(poly.GetNumVertices(), mesh.vertices.Length);
		Assert.Equal(3 * (poly.GetNumVertices() - 2), mesh.triangles.Length);
		float sum = 0;
		foreach (float a in TriAreas(mesh.vertices, mesh.triangles)) {
			Assert.True(a < 0, "a triangle wound the other way or empty: " + a);
			sum -= a;
		}
		Assert.Equal(area, sum, 2);
	}

	[Fact]
	public void TriangulateSimplePolygonCoversConvexConcaveAndReflected () {
		// Shoelace check for this pentagon: 0+14+24+14+0 = 52, halved to 26.
		AssertTriangulates(Loop(0, 0, 4, -1, 6, 2, 3, 5, -1, 3), 26);
		// notches from the right (a split vertex at (6,5)) and from the left (a merge vertex at (4,5))
		AssertTriangulates(Loop(0, 0, 10, 0, 10, 4, 6, 5, 10, 6, 10, 10, 0, 10, 0, 6, 4, 5, 0, 4), 92);
		// merges met by a regular vertex below or above, by another merge under the same edge, by the end
		AssertTriangulates(Loop(0, 0, 6, -1, 10, 0, 10, 10, 7, 11, 0, 10, 0, 8, 5, 7, 0, 6, 0, 4, 4, 3, 0, 2), 101);
		AssertTriangulates(Loop(0, 0, 8, 0, 12, 5, 11, 10, 0, 10, 0, 8, 4, 7, 0, 6, 10, 5, 0, 4), 93.5f);
		// Shoelace over these eight points: 40+80+80-60+40 = 180, halved to 90.
		AssertTriangulates(Loop(0, 0, 8, 0, 12, 5, 8, 10, 0, 10, 0, 6, 10, 5, 0, 4), 90);
		// an L reflected across a slanted line, keeping the left as the game does
		Mesh2D l = Loop(0, 0, 6, 0, 6, 2, 2, 2, 2, 6, 0, 6);
		// A slanted line leaves no hand-worked area, so the reflected shape's own shoelace area is
		// the reference.
		l.Reflect(V(1, -1), V(3, 7), false);
		Assert.Equal(8, l.GetNumVertices());
		AssertTriangulates(l, EdgeArea(l));
	}

	[Fact]
	public void Stroke2DOnALoopAndAnOpenLine () {
		// a loop: every corner mitred half the width in and out, the last quad closing on the first
		MeshBuffer buf = new MeshBuffer();
		// Four points on a loop need two vertices each (8) and two triangles per segment (8).
		buf.Allocate(8, 8);
		ProGeo.Stroke2D(new Vector2[] { V(0, 0), V(4, 0), V(4, 4), V(0, 4) }, new float[] { 0, 0.25f, 0.5f, 0.75f }, 0, 3, true, 1, buf, 0, 0);
		// The corner at (0,0) is offset half the width inward as (0.5,0.5); the corner at (4,4) is
		// offset outward as (4.5,4.5).
		Near(0.5f, 0.5f, buf.vertices[0]);
		Near(4.5f, 4.5f, buf.vertices[5]);
		// Vertex 5 is the second of point 2's pair: it takes u = 1 and that point's value 0.5 as
		// v.
		Assert.Equal(V(1, 0.5f), buf.uv[5]);
		Assert.Equal(new int[] { 6, 0, 7, 7, 0, 1 }, buf.triangles[18..24]);
		float sum = 0;
		foreach (float a in TriAreas(buf.vertices, buf.triangles))
			sum += a;
		// The band between the 5×5 outer and 3×3 inner squares is 25-9 = 16, negative because the
		// triangles wind clockwise.
		Assert.Equal(-16, sum, 3);
		// the same loop as a sub-range of a longer array
		Vector3[] loop = buf.vertices;
		buf.Allocate(8, 8);
		// A start of 1 and an inclusive end of 4 pick the same four points, giving identical
		// vertices.
		ProGeo.Stroke2D(new Vector2[] { V(9, 9), V(0, 0), V(4, 0), V(4, 4), V(0, 4) }, new float[] { 1, 0, 0.25f, 0.5f, 0.75f }, 1, 4, true, 1, buf, 0, 0);
		Assert.Equal(loop, buf.vertices);
		Assert.Equal(V(1, 0.5f), buf.uv[5]);
		// an open line after 2 vertices and 1 triangle already used: square end caps, a mitred bend
		buf.Allocate(8, 5);
		ProGeo.Stroke2D(new Vector2[] { V(0, 0), V(2, 0), V(2, 2) }, new float[] { 0, 1, 2 }, 0, 2, false, 1, buf, 2, 1);
		float[] expected = { 0, 0.5f, 0, -0.5f, 1.5f, 0.5f, 2.5f, -0.5f, 1.5f, 2, 2.5f, 2 };
		for (int i = 0; i < 6; i++)
			Near(expected[2 * i], expected[2 * i + 1], buf.vertices[i + 2]);
		Assert.Equal(V(0, 2), buf.uv[6]);
		// The indices are offset by the 2 vertices already used.
		Assert.Equal(new int[] { 0, 0, 0, 2, 4, 3, 3, 4, 5, 4, 6, 5, 5, 6, 7 }, buf.triangles);
	}

	[Fact]
	public void Stroke2DRefusesTooFewPointsOrTooLittleRoom () {
		Vector2[] line = { V(0, 0), V(2, 0), V(2, 2) };
		float[] vs = { 0, 1, 2 };
		MeshBuffer buf = new MeshBuffer();
		buf.Allocate(6, 4);
		// Start and end are both 1, so only one point is given.
		Assert.Contains("need at least 2 points", Errors(() => ProGeo.Stroke2D(line, vs, 1, 1, false, 1, buf, 0, 0)));
		// A vertex offset of 1 plus 6 needed vertices exceeds the 6 allocated.
		Assert.Contains("not enough vertices", Errors(() => ProGeo.Stroke2D(line, vs, 0, 2, false, 1, buf, 1, 0)));
		// Closing the line adds a third segment: 6 triangles against 4 allocated.
		Assert.Contains("not enough triangle space", Errors(() => ProGeo.Stroke2D(line, vs, 0, 2, true, 1, buf, 0, 0)));
		// A refused call writes nothing into the buffer.
		Assert.All(buf.vertices, v => Assert.Equal(Vector3.zero, v));
		Assert.All(buf.triangles, t => Assert.Equal(0, t));
	}

	[Fact]
	public void BuildBeltMeshFacesEitherSideOrClears () {
		Mesh2D sq = Loop(0, 0, 4, 0, 4, 4, 0, 4);
		foreach (bool right in new bool[] { true, false }) {
			Mesh mesh = new Mesh();
			ProGeo.BuildBeltMesh(sq, -10, 10, right, mesh);
			// Each square point gives a low-z then high-z vertex, so point 1 supplies vertices 2
			// and 3.
			Assert.Equal(new Vector3(4, 0, -10), mesh.vertices[2]);
			Assert.Equal(new Vector3(4, 0, 10), mesh.vertices[3]);
			// the corner's normal points out of the square, or into it
			Assert.True(Vector3.Dot(mesh.normals[0], new Vector3(-1, -1, 0)) * (right ? 1 : -1) > 0.9f, "normal " + mesh.normals[0]);
			int[] t = mesh.triangles;
			// Four edges times two triangles, so i/6 maps index i to its edge.
			Assert.Equal(24, t.Length);
			for (int i = 0; i < t.Length; i += 3) {
				Vector2 edgeRight = Math2D.PerpCCW(sq.GetEdgeStart(i / 6) - sq.GetEdgeEnd(i / 6));
				Vector3 v0 = mesh.vertices[t[i]];
				Vector3 n = Vector3.Cross(mesh.vertices[t[i + 1]] - v0, mesh.vertices[t[i + 2]] - v0);
				Assert.True(Vector2.Dot((Vector2)n, edgeRight) * (right ? 1 : -1) > 0, "triangle " + i / 3 + " faces the wrong side");
			}
		}
		Mesh filled = new Mesh();
		ProGeo.BuildBeltMesh(sq, -1, 1, true, filled);
		// The overload given nulls leaves the earlier-filled mesh empty.
		ProGeo.BuildBeltMesh(null, null, null, -1, 1, true, filled);
		Assert.Empty(filled.vertices);
		Assert.Empty(filled.triangles);
	}

	[Fact]
	public void ClipByLineKeepsTheChosenSideWithCuts () {
		Vector2[] sq = { V(0, 0), V(4, 0), V(4, 4), V(0, 4) };
		// The cut points (1,0) and (1,4) replace the part beyond the line.
		Assert.Equal(new object[] { V(1, 0), V(4, 0), V(4, 4), V(1, 4) }, ProGeo.ClipByLine(sq, V(1, 0), V(1, 1), true).ToBuiltin(typeof(object)));
		Assert.Equal(new object[] { V(0, 0), V(1, 0), V(1, 4), V(0, 4) }, ProGeo.ClipByLine(sq, V(1, 0), V(1, 1), false).ToBuiltin(typeof(object)));
	}

	[Fact]
	public void Intersect2DLinesAndSlopeIntercept () {
		// Slope (5-1)/(3-1) = 2 and intercept 1-2·1 = -1.
		Assert.Equal(V(2, -1), Math2D.SlopeIntercept(V(1, 1), V(3, 5)));
		Assert.Equal(Mathf.Infinity, Math2D.SlopeIntercept(V(2, 1), V(2, 5)).x);
		// The line x = 2 meets y = x+1 at (2,3), whichever order the lines are given in.
		Near(2, 3, Math2D.Intersect2DLines(V(2, -4), V(2, 7), V(0, 1), V(1, 2)));
		Near(2, 3, Math2D.Intersect2DLines(V(0, 1), V(1, 2), V(2, 7), V(2, -4)));
		// y = 2x meets y = 3-x where 2x = 3-x, at (1,2).
		Near(1, 2, Math2D.Intersect2DLines(V(0, 0), V(2, 4), V(0, 3), V(3, 0)));
		Assert.Contains("Both lines are vertical", Errors(() => Math2D.Intersect2DLines(V(0, 0), V(0, 1), V(1, 0), V(1, 1))));
		Assert.Contains("Both lines are horizontal", Errors(() => Math2D.Intersect2DLines(V(0, 0), V(1, 0), V(0, 1), V(1, 1))));
	}

	[Fact]
	public void AnglesReflectionsAndSides () {
		Assert.Equal(Mathf.PI / 2, Math2D.CCWAngle(V(1, 0), V(0, 1)), 4);
		// The angle stays in [0, 2π): a clockwise quarter turn reads as 3π/2.
		Assert.Equal(1.5f * Mathf.PI, Math2D.CCWAngle(V(1, 0), V(0, -1)), 4);
		// The first direction is 45° and the second 0°, so turning counter-clockwise from one to
		// the other takes 315°, or 1.75π.
		Assert.Equal(1.75f * Mathf.PI, Math2D.CCWAngle(V(1, 1), V(3, 3), V(0, 0), V(3, 0)), 4);
		// Reflecting across y = x+1 sends (x,y) to (y-1, x+1), so (3,1) goes to (0,4).
		Near(0, 4, Math2D.Reflect2D(V(3, 1), V(0, 1), V(2, 3)));
		Assert.True(Math2D.IsLeftOfLine(V(5, 1), V(0, 0), V(2, 0)) && !Math2D.IsRightOfLine(V(5, 1), V(0, 0), V(2, 0)));
		Assert.True(Math2D.IsRightOfLine(V(-5, -1), V(0, 0), V(2, 0)) && !Math2D.IsLeftOfLine(V(-5, -1), V(0, 0), V(2, 0)));
		Assert.False(Math2D.IsLeftOfLine(V(7, 0), V(0, 0), V(2, 0)) || Math2D.IsRightOfLine(V(7, 0), V(0, 0), V(2, 0)));
	}

	[Fact]
	public void NearestPicksTheFirstClosest () {
		UnityScript.Lang.Array pts = new UnityScript.Lang.Array();
		Assert.Equal(-1, Math2D.Nearest(pts, Vector2.zero));
		foreach (Vector2 p in new Vector2[] { V(5, 5), V(1, 2), V(2, 1), V(0, -3) })
			pts.Push(p);
		// (1,2) and (2,1) are equally near, and the earlier index wins.
		Assert.Equal(1, Math2D.Nearest(pts, V(1.5f, 1.5f)));
		Assert.Equal(3, Math2D.Nearest(pts, V(0, -1)));
	}

	[Fact]
	public void Bounds2DContainsAndWraps () {
		Bounds2D b = new Bounds2D();
		// The bounds span x from -2 to 2 and y from -1 to 4, and the corner (2,4) counts as
		// inside.
		b.SetTo(new Vector2[] { V(2, 1), V(-2, 4), V(0, -1) });
		Assert.True(b.Contains(V(0, 0)) && b.Contains(V(2, 4)));
		Assert.False(b.Contains(V(2.1f, 0)) || b.Contains(V(0, -1.1f)));
		Assert.Equal(V(1, 3), b.WrapPosition(V(1, 3)));
		// An out-of-range coordinate jumps to the opposite bound rather than shifting by the
		// width: x = -3 becomes 2 and y = -2 becomes 4.
		Assert.Equal(V(2, 3), b.WrapPosition(V(-3, 3)));
		Assert.Equal(V(-2, 4), b.WrapPosition(V(3, -2)));
		Assert.Equal(V(1, -1), b.WrapPosition(V(1, 5)));
	}
}
