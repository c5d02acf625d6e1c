using System;
using System.Collections.Generic;
using UnityEngine;

// A smooth curve near its children ("000", "001", ... in name order), by a few rounds
// of corner-cutting (Chaikin) subdivision that keep the first and last control points,
// measured by arc length. The children are read at each call, in world positions.
[Serializable]
public class SubdivisionCurve : MonoBehaviour
{
    public int numSubdivisions = 3;

    public virtual float GetTotalLength()
    {
        return GetLength(GetSmoothedPoints());
    }

    private static float GetLength(List<Vector3> pts)
    {
        float length = 0;
        for (int i = 1; i < pts.Count; i++)
            length += Vector3.Distance(pts[i - 1], pts[i]);
        return length;
    }

    // t is the normalized distance along the curve, from 0 to 1
    public virtual Vector3 GetSmoothedPoint(float t)
    {
        List<Vector3> pts = GetSmoothedPoints();
        float dist = Mathf.Clamp01(t) * GetLength(pts);
        for (int i = 1; i < pts.Count; i++)
        {
            float segLength = Vector3.Distance(pts[i - 1], pts[i]);
            if (dist <= segLength && segLength > 0)
                return Vector3.Lerp(pts[i - 1], pts[i], dist / segLength);
            dist -= segLength;
        }
        return pts[pts.Count - 1];
    }

    private List<Vector3> GetControlPoints()
    {
        List<Transform> children = new List<Transform>();
        foreach (Transform child in transform)
            children.Add(child);
        children.Sort((a, b) => string.CompareOrdinal(a.name, b.name));

        List<Vector3> pts = new List<Vector3>();
        foreach (Transform child in children)
            pts.Add(child.position);
        return pts;
    }

    private List<Vector3> GetSmoothedPoints()
    {
        List<Vector3> pts = GetControlPoints();
        for (int round = 0; round < numSubdivisions && pts.Count > 2; round++)
        {
            List<Vector3> cut = new List<Vector3>();
            cut.Add(pts[0]);
            for (int i = 0; i + 1 < pts.Count; i++)
            {
                cut.Add(Vector3.Lerp(pts[i], pts[i + 1], 0.25f));
                cut.Add(Vector3.Lerp(pts[i], pts[i + 1], 0.75f));
            }
            cut.Add(pts[pts.Count - 1]);
            pts = cut;
        }
        return pts;
    }
}
