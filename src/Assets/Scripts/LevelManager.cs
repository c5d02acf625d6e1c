/*
 * Turns a line-based text level description into a sorted list of LevelInfo objects. ParseLevels
 * switches on each line's first word: level areas, player rects, closed level and rock outlines,
 * and open conveyor polylines, with any other word read as a typed object at a rect's center. Path
 * entries hand the same reader to SvgPathBuilder. Each level area then claims the player, objects
 * and meshes whose reference point lies inside it. Everything is divided by the player rect's
 * width, and the list is ordered by grid cell.
 */
using System;
using System.IO;
using System.Collections.Generic;
using UnityEngine;

public class LevelObject
{
    public string type;
    public Vector3 pos;
}

public class LevelInfo
{
    public Mesh2D geo;
    public Vector2 playerPos;
    public Vector2 goalPos;
    public List<LevelObject> objects;
    public Mesh2D rockGeo;
    public List<Mesh2D> conveyors;
    public Vector2 areaCenter;
    public Vector2 origAreaCenter;
    public int maxReflections;

    public LevelInfo()
    {
        geo = new Mesh2D();
        objects = new List<LevelObject>();
        rockGeo = new Mesh2D();
        conveyors = new List<Mesh2D>();
        maxReflections = 2;
    }

    [NonSerialized]
    public static float levelAreaGridSize = 125.0f;
    // change groupings of areas to be in reading order (based on the area center)
    public static int LevelOrderCompare(LevelInfo a, LevelInfo b)
    {
        // Areas are bucketed into 125-unit cells. Rows compare first, and higher y cells sort
        // earlier; within a row, lower x cells sort earlier. Example: centers (10, 300) and (200,
        // 300) both fall in row 2, in columns 0 and 1, so the first sorts first, while (0, 400) is
        // in row 3 and sorts before both.
        int ax = (int)(Mathf.Floor(a.origAreaCenter.x / levelAreaGridSize));
        int ay = (int)(Mathf.Floor(a.origAreaCenter.y / levelAreaGridSize));

        int bx = (int)(Mathf.Floor(b.origAreaCenter.x / levelAreaGridSize));
        int by = (int)(Mathf.Floor(b.origAreaCenter.y / levelAreaGridSize));

        if (ay != by)
            return Mathf.RoundToInt(Mathf.Sign(by - ay));
        else
            return Mathf.RoundToInt(Mathf.Sign(ax - bx));
    }
}

public class LevelManager : MonoBehaviour
{

    public static Rect ParseRect(String[] parts)
    {
        // Client's svg outputs flipped y, argh convert it back here
        float h = float.Parse(parts[4]);
        // parts[1] to parts[4] are x, y, width and height. Negating y and subtracting the height
        // puts the rect in y-up space. Example: y 10 and height 4 give yMin -14 and yMax -10.
        return new Rect(float.Parse(parts[1]), -float.Parse(parts[2]) - h, float.Parse(parts[3]), h);
    }

    public static Vector2 ParseRectCenter(String[] parts)
    {
        Rect r = ParseRect(parts);
        return r.center;
    }

    public static Mesh2D ReadConveyorToMesh2D(String[] parts, StringReader reader)
    {
        // parts[1] is passed straight to ExecuteCommands, which is handed the same reader that
        // ParseLevels is looping over.
        int numReread = int.Parse(parts[1]);

        SvgPathBuilder pb = new SvgPathBuilder();
        pb.BeginBuilding();
        pb.ExecuteCommands(reader, 0, 1, new Vector2(0, 0), numReread);
        pb.EndBuilding();

        Mesh2D m = new Mesh2D();
        m.pts = new Vector2[pb.GetPoints().Count];
        for (int i = 0; i < m.pts.Length; ++i)
            m.pts[i] = pb.GetPoints()[i];

        // Edges join consecutive points, so n points give n-1 edges and the path stays open. A
        // single point gives zero edges, and no points makes the edge array size negative, which
        // throws.
        int numsegs = m.pts.Length;
        m.edgeA = new int[numsegs - 1];
        m.edgeB = new int[numsegs - 1];
        for (int i = 0; i < m.edgeA.Length; ++i)
        {
            Utils.Assert(i < m.edgeA.Length);
            Utils.Assert(i < m.edgeB.Length);
            m.edgeA[i] = i;
            m.edgeB[i] = i + 1;
        }

        return m;
    }

    public static Mesh2D ReadSvgToMesh2D(String[] parts, StringReader reader)
    {
        int numReread = int.Parse(parts[1]);

        SvgPathBuilder pb = new SvgPathBuilder();
        pb.BeginBuilding();
        pb.ExecuteCommands(reader, 0, 1, new Vector2(0, 0), numReread);
        pb.EndBuilding();

        Mesh2D m = new Mesh2D();
        // The builder's last point is left out, and the edges wrap from the final kept point back
        // to point 0.
        m.pts = new Vector2[pb.GetPoints().Count - 1];
        for (int i = 0; i < m.pts.Length; ++i)
            m.pts[i] = pb.GetPoints()[i];

        int numsegs = m.pts.Length;
        m.edgeA = new int[numsegs];
        m.edgeB = new int[numsegs];
        for (int i = 0; i < m.pts.Length; ++i)
        {
            m.edgeA[i] = i;
            // Edge j runs from point j back to point j-1, wrapping around, so the edges form a
            // closed loop. Example with 3 points: edgeA = [0,1,2] and edgeB = [2,0,1].
            m.edgeB[(i + 1) % numsegs] = i;
        }

        return m;
    }

    public static List<LevelInfo> ParseLevels(StringReader reader)
    {
        List<Rect> levelAreas = new List<Rect>();
        List<int> levelOptions = new List<int>();
        List<Rect> playerRects = new List<Rect>();
        List<LevelObject> foundPrefabs = new List<LevelObject>();
        List<Mesh2D> foundGeo = new List<Mesh2D>();
        List<Mesh2D> foundRockGeo = new List<Mesh2D>();
        List<Mesh2D> foundConveyors = new List<Mesh2D>();
        for (string line = reader.ReadLine(); line != null; line = reader.ReadLine())
        {
            // Empty entries are removed, so repeated spaces are tolerated and blank lines yield no
            // parts and are skipped.
            string[] parts = line.Split(new String[] { " " }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0)
                continue;
            if (parts[0] == "levelArea")
            {
                levelAreas.Add(ParseRect(parts));
                // parts[5], after the rect fields, becomes the level's maxReflections, and
                // levelOptions stays index-aligned with levelAreas.
                levelOptions.Add(int.Parse(parts[5]));
            }
            else if (parts[0] == "player")
            {
                playerRects.Add(ParseRect(parts));
            }
            else if (parts[0] == "levelGeo")
            {
                foundGeo.Add(ReadSvgToMesh2D(parts, reader));
            }
            else if (parts[0] == "rockGeo")
            {
                foundRockGeo.Add(ReadSvgToMesh2D(parts, reader));
            }
            else if (parts[0] == "conveyor")
            {
                foundConveyors.Add(ReadConveyorToMesh2D(parts, reader));
            }
            else
            {
                LevelObject obj = new LevelObject();
                obj.type = parts[0];
                obj.pos = ParseRectCenter(parts);
                foundPrefabs.Add(obj);
            }
        }
        List<LevelInfo> infos = new List<LevelInfo>(levelAreas.Count);
        for (int i = 0; i < levelAreas.Count; ++i)
        {
            var b = levelAreas[i];
            bool foundPlayer = false;
            LevelInfo level = new LevelInfo();
            level.origAreaCenter = b.center;
            level.maxReflections = levelOptions[i];
            float levelScale = 1.0f;
            // The first player rect whose center lies in the area sets the start position, and its
            // width becomes the scale unit for the whole level. With no player the scale stays 1
            // and an error is logged.
            foreach (Rect r in playerRects)
            {
                if (b.Contains(r.center))
                {
                    level.playerPos = r.center;
                    levelScale = r.width;
                    foundPlayer = true;
                    break;
                }
            }
            if (!foundPlayer)
            {
                Debug.LogError("no player found for level " + infos.Count);
            }
            foreach (LevelObject op in foundPrefabs)
            {
                if (b.Contains(op.pos))
                {
                    level.objects.Add(op);
                }
            }
            // foundPlayer is reused from here on to record whether any level geometry matched.
            foundPlayer = false;
            foreach (Mesh2D g in foundGeo)
            {
                // A mesh joins every area containing its first point, so one mesh can land in
                // several levels or in none.
                if (b.Contains(g.pts[0]))
                {
                    foundPlayer = true;
                    level.geo.Append(g);
                }
            }
            foreach (Mesh2D g in foundRockGeo)
            {
                if (b.Contains(g.pts[0]))
                {
                    level.rockGeo.Append(g);
                }
            }
            foreach (Mesh2D g in foundConveyors)
            {
                if (b.Contains(g.pts[0]))
                {
                    level.conveyors.Add(g);
                }
            }
            if (!foundPlayer)
            {
                Debug.LogError("no geometry found for level " + infos.Count);
            }

            // Dividing by the player width makes the player one unit wide. Example: width 20 and
            // center (100, 40) give playerPos (5, 2).
            level.playerPos = level.playerPos / levelScale;
            level.goalPos = level.goalPos / levelScale;
            level.areaCenter = level.origAreaCenter / levelScale;
            level.geo.ScalePoints(1.0f / levelScale);
            level.rockGeo.ScalePoints(1.0f / levelScale);
            foreach (Mesh2D m in level.conveyors)
            {
                m.ScalePoints(1.0f / levelScale);
            }
            for (int j = 0; j < level.objects.Count; ++j)
                level.objects[j].pos = level.objects[j].pos / levelScale;
            infos.Add(level);
        }

        // The sort uses origAreaCenter, so the order depends on unscaled positions even though it
        // runs after scaling.
        infos.Sort((a, b) => LevelInfo.LevelOrderCompare(a, b));
        return infos;
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }
}
