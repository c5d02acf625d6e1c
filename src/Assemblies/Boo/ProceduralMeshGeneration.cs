/// <summary>
/// Holds vertex, uv, normal and triangle-index arrays sized together by Allocate and copies them
/// into a Unity Mesh.
/// </summary>
[System.Serializable]
public class MeshBuffer
{
	public UnityEngine.Vector3[] vertices;
	public UnityEngine.Vector2[] uv;
	public UnityEngine.Vector3[] normals;
	public int[] triangles;
	public MeshBuffer()
	{
	}
	public virtual void Allocate(int numVerts, int numTris)
	{
		vertices = new UnityEngine.Vector3[numVerts];
		uv = new UnityEngine.Vector2[numVerts];
		normals = new UnityEngine.Vector3[numVerts];
		// Three indices per triangle.
		triangles = new int[3 * numTris];
	}
	public virtual void CopyToMesh(UnityEngine.Mesh to)
	{
		// Triangles are cleared first so the old indices are not checked against a changed vertex
		// array while the new arrays are assigned.
		to.triangles = null;
		to.vertices = vertices;
		to.uv = uv;
		to.normals = normals;
		to.triangles = triangles;
	}
	public virtual void SetAllNormals(UnityEngine.Vector3 n)
	{
		for (int i = 0; i < normals.Length; i++)
			normals[i] = n;
	}
}
