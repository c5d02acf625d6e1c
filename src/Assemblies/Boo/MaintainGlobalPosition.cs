/// <summary>
/// Records the world position in Awake and puts the object back there every LateUpdate, so movement
/// during the frame doesn't carry it away.
/// </summary>
[System.Serializable]
public class MaintainGlobalPosition : UnityEngine.MonoBehaviour
{
	private UnityEngine.Vector3 origPos;
	public MaintainGlobalPosition()
	{
	}
	public virtual void  Awake()
	{
		origPos = transform.position;
	}
	public virtual void  Start()
	{
	}
	public virtual void  Update()
	{
	}
	public virtual void  LateUpdate()
	{
		transform.position = origPos;
	}
}
