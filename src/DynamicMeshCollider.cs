using UnityEngine;

[System.Serializable]
public class DynamicMeshCollider : MonoBehaviour
{
	public virtual void Awake ()
	{
		if (gameObject.GetComponent(typeof(MeshFilter)) == null)
			gameObject.AddComponent(typeof(MeshFilter));
	}
	
	public virtual Mesh GetMesh ()
	{
		return (gameObject.GetComponent(typeof(MeshFilter)) as MeshFilter).mesh;
	}
	
	public virtual void Main ()
	{
	}
	
}
