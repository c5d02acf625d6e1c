using UnityEngine;

[System.Serializable]
public class DynamicMeshCollider : MonoBehaviour
{
	/// <summary>
	/// Adds a MeshFilter and MeshCollider only when missing, so the casts in OnMeshChanged and
	/// GetMesh find them.
	/// </summary>
	public virtual void Awake ()
	{
		if (gameObject.GetComponent(typeof(MeshFilter)) == null)
			gameObject.AddComponent(typeof(MeshFilter));
		if (gameObject.GetComponent(typeof(MeshCollider)) == null)
			gameObject.AddComponent(typeof(MeshCollider));
	}
	
	/// <summary>
	/// Call after editing the mesh; reassigning sharedMesh makes the collider rebuild from the
	/// current geometry.
	/// </summary>
	public virtual void OnMeshChanged ()
	{
		(gameObject.GetComponent(typeof(MeshCollider)) as MeshCollider).sharedMesh = GetMesh();
	}
	
	public virtual Mesh GetMesh ()
	{
		// MeshFilter.mesh returns this object's own mesh instance, creating it on first access.
		return (gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter).mesh;
	}
	
	public virtual void Main ()
	{
	}
	
}
