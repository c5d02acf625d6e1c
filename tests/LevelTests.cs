using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;
using Xunit;
using static Check;

public class LevelTests
{
	static List<LevelInfo> Parse (string text, out string errors) {
		List<LevelInfo> levels = null;
		// Each "|" stands for a line break, so a whole level file fits on one line.
		errors = Errors(() => levels = LevelManager.ParseLevels(new StringReader(text.Replace("|", "\n"))));
		return levels;
	}

	static void Points (Mesh2D m, params float[] xy) {
		Assert.Equal(xy.Length / 2, m.pts.Length);
		for (int i = 0; i < m.pts.Length; i++)
			Near(xy[2 * i], xy[2 * i + 1], m.pts[i]);
	}

	[Fact]
	public void ParseLevelsReadsTwoAreas () {
		// each path runs clockwise in the file's y-down view
		string text =
			"levelArea 135 10 100 100 3|player 145 80 10 10|goal 200 80 8 8|levelGeo 5|m 140 90|H 200|v 15|l -60 0|z|" +
			"|levelArea 10 10 100 100 1|player 20 80 10 10|goal 60 80 8 8|levelGeo 5|M 15 90|h 75|V 105|H 15|Z|";
		List<LevelInfo> levels = Parse(text, out string errors);
		Assert.Equal("", errors);
		Assert.Equal(2, levels.Count);
		// Levels come back in grid order, not file order. levels[0] is the area at x 10, which is
		// written second.
		LevelInfo a = levels[0], b = levels[1];
		// The edges run backwards through the points, undoing the reversal from the y flip, so the
		// loop is counter-clockwise with y up.
		Assert.Equal(new int[] { 0, 1, 2, 3 }, a.geo.edgeA);
		Assert.Equal(new int[] { 3, 0, 1, 2 }, a.geo.edgeB);
		// each area's player and goal sit in its own area
		Near(2.5f, -8.5f, a.playerPos);
		Near(15, -8.5f, b.playerPos);
		Assert.Equal("goal", Assert.Single(a.objects).type);
		Near(6.4f, -8.4f, a.objects[0].pos);
		Assert.Equal("goal", b.objects[0].type);
		Near(20.4f, -8.4f, b.objects[0].pos);
	}

	[Fact]
	public void ParseRectFlipsYAndThePlayersWidthScalesTheLevel () {
		// y becomes -(y + h): -(20 + 40) = -60.
		Assert.Equal(new Rect(10, -60, 30, 40), LevelManager.ParseRect(new string[] { "key", "10", "20", "30", "40" }));
		// a player 4 wide: everything in the level, conveyors and rock included, divides by 4
		string text = "levelArea 0 0 100 100 2|player 20 40 4 6|key 50 50 10 10|levelGeo 4|M 10 60|H 90|V 80|Z|" +
			"rockGeo 4|M 40 20|h 8|v 8|Z|conveyor 2|M 20 30|H 60|";
		LevelInfo l = Parse(text, out string errors)[0];
		Assert.Equal("", errors);
		// The player's center (22, 43) divided by its width 4. The key's center (55, 55) gives
		// 13.75 the same way.
		Near(5.5f, -10.75f, l.playerPos);
		Near(13.75f, -13.75f, l.objects[0].pos);
		Near(12.5f, -12.5f, l.areaCenter);
		// Z does not repeat the first point, so 3 points remain.
		Points(l.geo, 2.5f, -15, 22.5f, -15, 22.5f, -20);
		Points(l.rockGeo, 10, -5, 12, -5, 12, -7);
		Points(l.conveyors[0], 5, -7.5f, 15, -7.5f);
	}

	[Fact]
	public void ObjectsAndPathsGoToTheAreaThatHoldsThem () {
		// the second area's path starts inside it though it reaches into the first; a mirror outside both is dropped
		string text = "levelArea 0 0 100 100 1|levelArea 0 200 100 100 2|" +
			"player 10 10 1 1|player 10 210 1 1|key 50 50 2 2|mirror 50 250 2 2|mirror 150 50 2 2|" +
			"levelGeo 4|M 20 220|V 50|H 40|Z|levelGeo 4|M 20 20|H 40|V 30|Z|rockGeo 4|M 60 260|H 70|V 270|Z|" +
			"conveyor 2|M 5 5|H 90|conveyor 2|M 5 290|v -200|";
		List<LevelInfo> levels = Parse(text, out string errors);
		Assert.Equal("", errors);
		LevelInfo top = levels[0], bottom = levels[1];
		// The top area's own count of 1, not the second area's 2.
		Assert.Equal(1, top.maxReflections);
		Assert.Equal("key", Assert.Single(top.objects).type);
		Assert.Equal("mirror", Assert.Single(bottom.objects).type);
		// A path belongs to the area holding its first point.
		Near(20, -20, top.geo.pts[0]);
		Near(20, -220, bottom.geo.pts[0]);
		// A level with no rock keeps null points.
		Assert.Null(top.rockGeo.pts);
		Near(60, -260, bottom.rockGeo.pts[0]);
		Near(5, -5, Assert.Single(top.conveyors).pts[0]);
		Near(5, -290, Assert.Single(bottom.conveyors).pts[0]);
	}

	[Fact]
	public void AnOpenConveyorKeepsEveryPointAndAClosedPathLoops () {
		string text = "levelArea 0 0 100 100 1|player 10 10 1 1|" +
			"conveyor 3|M 10 50|l 20 0|V 70|conveyor 3|M 60 50|h 20|z|levelGeo 4|m 10 80|l 30 0 0 10|H 10|z|levelGeo 5|M 60 80|H 90|V 90|H 60|Z|";
		LevelInfo l = Parse(text, out string errors)[0];
		Assert.Equal("", errors);
		Mesh2D c = l.conveyors[0];
		Points(c, 10, -50, 30, -50, 30, -70);
		// An open path has one edge fewer than it has points.
		Assert.Equal(new int[] { 0, 1 }, c.edgeA);
		Assert.Equal(new int[] { 1, 2 }, c.edgeB);
		// a conveyor keeps even the point a z repeats
		Points(l.conveyors[1], 60, -50, 80, -50, 60, -50);
		// two closed paths appended: each drops its repeated first point and loops on its own
		Assert.Equal(8, l.geo.GetNumVertices());
		// The second coordinate pair of "l 30 0 0 10" is another relative step, from (40,80) to
		// (40,90).
		Near(40, -90, l.geo.pts[2]);
		Near(60, -80, l.geo.pts[4]);
		Assert.Equal(new List<int> { 0, 3, 2, 1 }, l.geo.GetEdgeLoop(0));
		Assert.Equal(new List<int> { 4, 7, 6, 5 }, l.geo.GetEdgeLoop(4));
		// counter-clockwise once y is up: the winding the game triangulates
		Mesh mesh = new Mesh();
		ProGeo.TriangulateSimplePolygon(l.geo, mesh, false);
		// 8 points in two quads make 4 triangles.
		Assert.Equal(12, mesh.triangles.Length);
	}

	[Fact]
	public void AnAreaWithoutPlayerOrGeometryLogsAnError () {
		string text = "levelArea 0 0 100 100 1|levelArea 200 0 100 100 1|player 210 10 2 2|" +
			"levelGeo 4|M 10 50|H 40|V 60|Z|";
		List<LevelInfo> levels = Parse(text, out string errors);
		// Errors name levels by index: level 0 lacks a player and level 1 lacks geometry.
		Assert.Contains("no player found for level 0", errors);
		Assert.Contains("no geometry found for level 1", errors);
		Assert.DoesNotContain("no geometry found for level 0", errors);
		Assert.DoesNotContain("no player found for level 1", errors);
		// without a player the level keeps its own scale
		Near(10, -50, levels[0].geo.pts[0]);
		// Level 1 holds nothing, so its geometry points stay null.
		Assert.Null(levels[1].geo.pts);
	}

	[Fact]
	public void LevelsSortByRowsThenColumnsOnTheGrid () {
		// centers (x, y-up) and the order they should read in: row by row from the top, left to right
		float[] centers = { 130, -130, 10, -10, 260, -120, 5, -240, 380, -5, 126, -124 };
		// 5 at y -124 shares the top row while 0 at y -130 falls in the second, and 4 at x 380
		// ends the top row. The rows are bands, not a plain order by y.
		int[] expected = { 1, 5, 2, 4, 3, 0 };
		List<LevelInfo> levels = new List<LevelInfo>();
		for (int i = 0; i < centers.Length / 2; i++) {
			LevelInfo l = new LevelInfo();
			l.origAreaCenter = new Vector2(centers[2 * i], centers[2 * i + 1]);
			l.maxReflections = i;
			levels.Add(l);
		}
		// maxReflections carries each level's original index so the sorted order can be read back.
		levels.Sort(LevelInfo.LevelOrderCompare);
		Assert.Equal(expected, levels.ConvertAll(l => l.maxReflections).ToArray());
	}
}
