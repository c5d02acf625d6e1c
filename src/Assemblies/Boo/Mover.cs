/// <summary>
/// Moves its transform at speed units per second, either toward a goal point until it is reached or
/// indefinitely along a direction. The mode is held in state and set by MoveTo or MoveInDirection.
/// </summary>
[System.Serializable]
public class Mover : UnityEngine.MonoBehaviour
{
	public float speed;
	private UnityEngine.Vector3 goalPos;
	private UnityEngine.Vector3 direction;
	private MoverState state;
	public Mover()
	{
		state = MoverState.STILL;
	}
	public virtual void  MoveTo(UnityEngine.Vector3 p)
	{
		goalPos = p;
		state = MoverState.TARGET;
	}
	public virtual void  MoveInDirection(UnityEngine.Vector3 d)
	{
		direction = d;
		// Normalizing lets speed alone set the rate; a zero vector stays zero, so the object
		// doesn't move.
		direction.Normalize();
		state = MoverState.DIRECTION;
	}
	public virtual  MoverState GetState()
	{
		return state;
	}
	public virtual void  Update()
	{
		if (state == MoverState.TARGET)
		{
			// Distance converts both points to Vector2 and so ignores z, while the step uses the
			// full 3D direction. A goal within one frame's step is snapped to exactly, and state
			// returns to STILL.
			float length = UnityEngine.Vector2.Distance(goalPos, transform.position);
			float distPerFrame = speed * UnityEngine.Time.deltaTime;
			if (length > distPerFrame)
			{
				UnityEngine.Vector3 goalDir = goalPos - transform.position;
				goalDir.Normalize();
				transform.position = transform.position + goalDir * distPerFrame;
			}
			else
			{
				transform.position = goalPos;
				state = MoverState.STILL;
			}
		}
		else
			if (state == MoverState.DIRECTION)
				transform.position = transform.position + (speed * UnityEngine.Time.deltaTime * direction);
	}
}
