/*
 * FootprintsPathGen builds a three-node curve from start to end plus a Footprints object that
 * follows it, and records everything it instantiates so Clear can destroy it all. Create places
 * the nodes at the offset start, at a midpoint shifted by midOffset, and at the offset end. It
 * parents them under a SubdivisionCurve instance, then links that curve to the footprints' curve
 * generator. Repeated Create calls add to the same list until Clear is called.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class FootprintsPathGen
{
    public GameObject nodePrefab;
    public SubdivisionCurve curvePrefab;
    public Footprints printsPrefab;

    public Vector3 startOffset = new Vector3(0, 0, 0);
    public Vector3 midOffset = new Vector3(0, 0, 0);
    public Vector3 endOffset = new Vector3(0, 0, 0);

    private List<GameObject> instances = new List<GameObject>();

    public virtual GameObject Create(Transform topParent, Vector3 start, Vector3 end)
    {
        var adjStart = start + startOffset;
        var adjEnd = end + endOffset;
        // Example: start (0,0,0), end (4,0,0) and zero offsets give mid (2,0,0); a midOffset of
        // (0,1,0) lifts it to (2,1,0).
        var adjMid = .5f * (adjStart + adjEnd) + midOffset;

        GameObject go;
        GameObject root = (GameObject)UnityEngine.Object.Instantiate(curvePrefab.gameObject, adjStart, Quaternion.identity);
        instances.Add(root);
        root.transform.parent = topParent;

        go = (GameObject)UnityEngine.Object.Instantiate(nodePrefab, adjStart, Quaternion.identity);
        instances.Add(go);
        // The names give the node order start, middle, end under the curve root.
        go.name = "000";
        go.transform.parent = root.transform;

        go = (GameObject)UnityEngine.Object.Instantiate(nodePrefab, adjMid, Quaternion.identity);
        instances.Add(go);
        go.name = "001";
        go.transform.parent = root.transform;

        go = (GameObject)UnityEngine.Object.Instantiate(nodePrefab, adjEnd, Quaternion.identity);
        instances.Add(go);
        go.name = "002";
        go.transform.parent = root.transform;

        // The footprints object is placed at the raw start rather than adjStart, and it is
        // parented to topParent, not to the curve root.
        var footprints = (GameObject)UnityEngine.Object.Instantiate(printsPrefab.gameObject, start, Quaternion.identity);
        instances.Add(footprints);
        ((Footprints)footprints.GetComponent(typeof(Footprints))).curveGen.curve = ((SubdivisionCurve)root.GetComponent(typeof(SubdivisionCurve)));
        footprints.transform.parent = topParent;

        return footprints;
    }

    public virtual void Clear()
    {
        foreach (GameObject instance in instances)
        {
            UnityEngine.Object.Destroy(instance);
        }
        instances.Clear();
    }
}
