/*
 * Static helpers used across scripts. Assert only logs on failure and returns the condition, so
 * callers can branch on it. Other helpers draw debug planes and circles, copy or join arrays,
 * convert vectors, and toggle renderers through a hierarchy. The rest measure box colliders, pull
 * one square inside another, draw approximately normal random numbers, search ancestors, spawn
 * prefab clones, and attach listeners. None of the methods use instance state.
 */
using System;
using UnityEngine;
using UnityScript.Lang;

[System.Serializable]
public class Utils : MonoBehaviour
{
    public const float HALFPI = Mathf.PI / 2;
    public const float QTRPI = Mathf.PI / 4;

    /// <summary>
    /// Failure logs an error but does not stop execution; the return value allows a pattern such as
    /// if (!Utils.Assert(x)) return.
    /// </summary>
    public static bool Assert(bool condition) {
        if (!condition)
            Debug.LogError ("Assert failed");
        
        return condition;

    }
    
    public static bool Assert(bool condition, string msg) {
        if (!condition)
            Debug.LogError ("ASSERT FAILED: " + msg);

        return condition;

    }
    
    public static bool DoAnalytics() {
        // True only in non-debug builds.
        return Debug.isDebugBuild ? false : true;
    }
    
    public static Color RandomColor() {
        return new Color(UnityEngine.Random.value, UnityEngine.Random.value, UnityEngine.Random.value);
    }
    
    public static void DebugDrawPlane(Vector3 n, Vector3 p, Color c) {
        DebugDrawPlane(n, p, c, 0);
    }
    
    public static void DebugDrawPlane(Vector3 n, Vector3 p, Color c, float duration) {
        // The normal is drawn at a quarter of its length from p.
        Debug.DrawLine (p, p+n/4, c, duration);
        
        // draw a cross to signify on-ness in the plane
        float temp = n.x;       // quick swap
        // Rotates n by 90 degrees in the xy plane, (x,y) to (y,-x), leaving z unchanged. For
        // example, n=(0,1,0) becomes (1,0,0), and the cross runs from p+(1,0,0) to p-(1,0,0).
        n.x = n.y;
        n.y = -temp;
        
        Vector3 v = p+n;
        Vector3 u = p-n;
        Debug.DrawLine (v, u, c, duration);
    }
    
    public static void DebugDrawCircle(Vector3 c, float r, Color color, int nsegs) {
        // Example: nsegs 4 gives 90 degree steps, with vertices at c+(r,0), c+(0,r), c+(-r,0) and
        // c+(0,-r). With nsegs 0 the loop does not run, so nothing is drawn.
        float segAngle = 2.0f*Mathf.PI / nsegs;
        
        for (int i = 0; i < nsegs; i++) {
            Vector3 v1 = new Vector3(c.x + Mathf.Cos(segAngle * (i)) * r,
                                     c.y + Mathf.Sin(segAngle * (i)) * r,
                                     c.z);
            Vector3 v2 = new Vector3(c.x + Mathf.Cos(segAngle * (i+1)) * r,
                                     c.y + Mathf.Sin(segAngle * (i+1)) * r,
                                     c.z);
            
            // With no duration given, Debug.DrawLine shows the segment for a single frame.
            Debug.DrawLine (v1, v2, color);
        }
    }
    
    // copies src into target shallow, overwriting previous entries that are included
    public static void CopyArray(UnityScript.Lang.Array src, UnityScript.Lang.Array target) {
        // Setting the length first truncates a longer target or grows a shorter one; elements are
        // copied as references.
        target.length = src.length;
        for (int i = 0; i < src.length; i++)
            target[i] = src[i];
    }
    
    public static Vector2[] Duplicate(Vector2[] a) {
        // Vector2 is a struct, so the new array holds independent copies.
        Vector2[] out_ = new Vector2[a.Length];
        for (int i = 0; i < a.Length; i++)
            out_[i] = a[i];
        
        return out_;
    }
    
    public static int[] Duplicate(int[] a) {
        int[] out_ = new int[a.Length];
        for (int i = 0; i < a.Length; i++)
            out_[i] = a[i];
        
        return out_;
    }
    
    public static float[] Duplicate(float[] a) {
        float[] out_ = new float[a.Length];
        for (int i = 0; i < a.Length; i++)
            out_[i] = a[i];
        
        return out_;
    }

    
    public static Vector2[] Concatenate(Vector2[] a, Vector2[] b) {
        Vector2[] out_ = new Vector2[a.Length+b.Length];
        for (int i = 0; i < a.Length; i++)
            out_[i] = a[i];
        for (int i = 0; i < b.Length; i++)
            out_[a.Length+i] = b[i];
        
        return out_;
    }

    
    public static int[] Concatenate(int[] a, int[] b) {
        int[] out_ = new int[a.Length+b.Length];
        for (int i = 0; i < a.Length; i++)
            out_[i] = a[i];
        for (int i = 0; i < b.Length; i++)
            out_[a.Length+i] = b[i];
        
        return out_;
    }
    
    public static Vector3 ToVector3(Vector2 v) {
        return ToVector3(v, 0);
    }
    
    public static Vector2 ToVector2(Vector3 v) {
        return new Vector2(v.x, v.y);
    }
    
    public static Vector3 ToVector3(Vector2 v, float z) {
        return new Vector3(v.x, v.y, z);
    }
    
    public static float[] To3Array(Vector3 v) {
        return new float[]{v.x, v.y, v.z};
    }
    
    public static float[] To2Array(Vector3 v) {
        return new float[]{v.x, v.y};
    }
    
    public static void SetTexture(GameObject obj, Texture2D tex) {
        obj.renderer.material.mainTexture = tex;
    }
    
    public static void SetParticleMatOpacity(Material mat, float frac) {
        Color col = mat.GetColor ("_TintColor");
        // Alpha becomes half of frac, so frac 1 gives alpha 0.5.
        col.a = frac/2.0f;
        mat.SetColor ("_TintColor", col);        
    }
    
    public static void SetRenderFlagRecursively(GameObject obj, bool value) {
        // Depth-first traversal; an object without a Renderer is skipped, but its children are
        // still visited.
        Renderer rend = (Renderer)obj.GetComponent(typeof(Renderer));
        if (rend != null)
            rend.enabled = value;
        
        foreach(Transform child in obj.transform) {
            SetRenderFlagRecursively(child.gameObject, value);
        }
    }
    
    public static void HideAll(GameObject obj) {
        SetRenderFlagRecursively(obj, false);
    }
    
    public static void ShowAll(GameObject obj) {
        SetRenderFlagRecursively(obj, true);
    }
    
    public static void DestroyObjs(UnityScript.Lang.Array objs) {
        foreach (GameObject obj in objs) {
            // Object.Destroy defers the actual destruction until after the current frame's update
            // loop.
            UnityEngine.Object.Destroy(obj);
        }
    }
    
    public static void DestroyObjsViaComponent(UnityScript.Lang.Array comps) {
        foreach (UnityEngine.Component comp in comps) {
            UnityEngine.Object.Destroy(comp.gameObject);
        }
    }
    
    // Intended for float coords
    public static bool IsBetween(float x, float a, float b) {
        // Half-open interval [a,b): x equal to b is excluded, so adjacent ranges sharing an
        // endpoint never both match.
        return (x >= a && x < b);
    }
    
    // could be generalized to use x instead of a...
    public static int Nearest(UnityScript.Lang.Array pts, Vector2 p) {
        // Returns -1 for an empty array. The strict < keeps the first index when distances tie.
        float bestDist = Mathf.Infinity;
        int ind = -1;
        
        for (int i = 0; i < pts.length; i++) {
            float dist = Vector2.Distance((Vector2)pts[i], p);
            if (dist < bestDist) {
                bestDist = dist;
                ind = i;
            }
        }
        
        return ind;
    }
    
    // Assume a space normalized containing the point and normal, with centered unit box.
    // - normal is assumed to be a pure pushout normal (i.e. only one element is non-zero)
    // - only does a +/- of half of the lesser (or equal) side length, consistent w/rest of system
    public static float ContactBoxSDF(Vector3 point, Vector3 normal, BoxCollider box) {
        // assume no rotation in normal
        Vector3 normLocal = box.transform.InverseTransformDirection(normal);
        Vector3 pointLocal = box.transform.InverseTransformPoint(point);
        
        // InverseTransformPoint removes scale, so multiplying by localScale gives the point in
        // rotated but scaled units. normDims gives the half extents in the same units, and the dot
        // products pick out the component along the axis-aligned normal. Example: box size
        // (1,1,1), scale 2, local point (0.75,0,0) and normal (1,0,0) give 1.5 - 1 = 0.5, positive
        // outside the face.
        Vector3 projPoint = Vector3.Scale(pointLocal, box.transform.localScale);
        Vector3 normDims = Vector3.Scale(box.size/2.0f, box.transform.localScale);
        
        float normMag = Mathf.Abs(Vector3.Dot (normLocal, normDims));
        float contMag = Mathf.Abs(Vector3.Dot (normLocal, projPoint));
        
        return contMag - normMag;
    }
    
    public static float GetBoxLesserLength(BoxCollider box) {
        Vector3 size = Vector3.Scale(box.transform.localScale, box.size);
        // Only x and y are compared; z is ignored.
        return Mathf.Min (size.x, size.y);
    }
    
    // WARNING: untested
    public static Bounds GetTransformedBounds(BoxCollider box) {
        Bounds temp = new Bounds(box.center, box.size);
        // The min and max corners are transformed separately, and the Bounds setters recompute the
        // center and extents from them.
        temp.min = box.transform.TransformPoint(temp.min);
        temp.max = box.transform.TransformPoint(temp.max);
        return temp;
    }
    
    // moves the smaller item over the larger, if possible, to resolve a mutual collision
    public static void ShiftSquare(Square2D a, Square2D b) {
        // Each delta is positive when a sticks out past that side of b. Example: b center 0 radius
        // 2, a center -3 radius 1 gives deltaLeftA 2, so a moves to center -1 and spans -2..0. The
        // right side is checked only when the left side needs no shift.
        float deltaLeftA = (b.center.x - b.radius) - (a.center.x - a.radius);
        float deltaRightA = (a.center.x + a.radius) - (b.center.x + b.radius);

        if (deltaLeftA > 0)
            // move A side right
            a.center.x = a.center.x + deltaLeftA;
        else if (deltaRightA > 0)
            a.center.x = a.center.x - deltaRightA;
        
        // The vertical axis is handled independently, the same way as the horizontal one.
        float deltaBotA = (b.center.y - b.radius) - (a.center.y - a.radius);
        float deltaTopA = (a.center.y + a.radius) - (b.center.y + b.radius);

        if (deltaBotA > 0)
            // move A side up
            a.center.y = a.center.y + deltaBotA;
        else if (deltaTopA > 0)
            a.center.y = a.center.y - deltaTopA;
    }
    
    public static int FindFirst(bool[] v) {
        for (int i = 0; i < v.Length; i++)
            if (v[i])
                return i;
        
        // -1 when no entry is true, including for an empty array.
        return -1;
    }
    
    public static float PseudoNormalRandom(float mean, float stdev) {
        // Three uniform [-1,1] draws each have variance 1/3, so their sum has mean 0 and variance
        // 1. Scaling by stdev therefore gives that spread, with results bounded to mean plus or
        // minus 3*stdev.
        float r = UnityEngine.Random.Range(-1f, 1f)+UnityEngine.Random.Range(-1f, 1f)+UnityEngine.Random.Range(-1f, 1f);
        
        return r * stdev + mean;
    }
    
    public static GameObject FindAncestorWithComponent(System.Type type, GameObject start) {
        GameObject obj = start;
        while (obj != null) {
            // The search begins at the parent, so start itself is never returned even if it has
            // the component.
            GameObject parent = obj.transform.parent != null ? obj.transform.parent.gameObject : null;
            if (parent != null && parent.GetComponent(type) != null)
                return parent;
            
            obj = parent;
        }
        
        return null;
    }
    
    // normalizes to 0..1 for GUI (0,0 is bottom-left?)
    public static Vector3 WorldToGUIPoint(object worldPt) {
        Vector3 screen = Camera.main.WorldToScreenPoint((Vector3)worldPt);
        // Screen pixels are divided by the screen size, with z left at 0. For example, pixel
        // (400,300) on an 800x600 screen gives (0.5,0.5), measured from the bottom-left.
        return new Vector3(0,0,0){x = screen.x/Screen.width, y = screen.y/Screen.height}; 
    }
    
    // deactivates object automatically, so don't specify parent in params yet
    public static GameObject SpawnFromPrefab(GameObject prefab, Transform parent) {
        // The clone starts at the prefab's own position and rotation.
        GameObject obj = (GameObject)UnityEngine.Object.Instantiate(
               prefab,
               prefab.transform.position,
               prefab.transform.rotation);

        // Assigning Transform.parent keeps the clone's world position.
        obj.transform.parent = parent;
        obj.SetActive(true);
        // Activating the clone and then deactivating the prefab means later spawns from an
        // inactive template still produce active objects.
        prefab.SetActive(false);
        
        return obj;
    }
    
    public static GameObject SpawnFromPrefab(GameObject prefab) {
        return SpawnFromPrefab(prefab, null);   // parentless
    }
    
    // connector-specific shortcut
	public static void Connect(MonoBehaviour listener, MonoBehaviour obj, string msg) {
		((Connectable)obj.gameObject.GetComponent(typeof(Connectable))).AddListener(listener.gameObject, msg);
	}
}
