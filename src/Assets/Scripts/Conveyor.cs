/*
 * Turns one 2D segment into a trigger capsule that drives Rigidbodies along it. Initialize must
 * run first to place, rotate and size the collider and set pushDir; the trigger callbacks track
 * touchingObjects and send OnEnterConveyor/OnExitConveyor, and OnDestroy repeats the exit message
 * for objects still inside.
 */
using UnityEngine;

using System.Collections.Generic;

public class Conveyor : MonoBehaviour {
	
	Vector2 pushDir;
	float paraSpeed = 3.0f, perpSpeed = 1.5f;
	
	HashSet<GameObject> touchingObjects = new HashSet<GameObject>(); // objects we've collided with
	public virtual void Start () {
	}

	public void Initialize(Vector2 p1, Vector2 p2, float radius)
	{
		var capsule = (CapsuleCollider)gameObject.AddComponent(typeof(CapsuleCollider));
		capsule.center = new Vector3(0, 0, 0);
		capsule.radius = radius;
		Vector2 delta = p2 - p1;
		float theta = 0, len = delta.magnitude;
		if(Mathf.Abs(delta.x) < 1e-08f)
			theta = Mathf.PI/2;
		else if(Mathf.Abs(delta.y) < 1e-08f)
			theta = 0;
		else
			theta = Mathf.Atan2(delta.y, delta.x);

		// Height counts both end caps, so adding 2*radius centres them on p1 and p2: p1=(0,0),
		// p2=(4,0), radius 0.5 gives height 5 at position (2,0).
		capsule.height = len + 2*radius;
		float angDegrees = (theta + Mathf.PI/2) * Mathf.Rad2Deg;
		Vector3 eulers = transform.eulerAngles;
		eulers.z = angDegrees;
		transform.eulerAngles = eulers;
		transform.position = (p1 + p2)/2;
		capsule.isTrigger = true;
		pushDir = delta/len;

	}
	void OnTriggerEnter(Collider other)
	{
		other.SendMessage("OnEnterConveyor", this, SendMessageOptions.DontRequireReceiver);
		touchingObjects.Add(other.gameObject);
		
		Debug.Log("touched " + other.gameObject.name);
	}
	
	void OnTriggerStay(Collider other)
	{
		var rb = other.GetComponent(typeof(Rigidbody)) as Rigidbody;
		if(rb != null)
		{
			Vector3 delta = transform.position - other.transform.position;
			Vector2 perpDir = Math2D.PerpCCW(pushDir);
			// Signed offset along the perpendicular, measured from the midpoint that lies on the
			// line, so the second velocity term pulls the object back toward the centreline.
			float dist = Vector2.Dot(perpDir, delta);
			Vector2 perpVel = perpDir*dist;
			
			rb.velocity = pushDir*paraSpeed + perpVel*perpSpeed;
		}
	}
	
	void OnTriggerExit(Collider other)
	{
		other.SendMessage("OnExitConveyor", this, SendMessageOptions.DontRequireReceiver);
		if(touchingObjects.Contains(other.gameObject)) touchingObjects.Remove(other.gameObject);
	}
	
	void OnDestroy()
	{
		Debug.Log("called");
		foreach(GameObject obj in touchingObjects) // so marble knows the floor is gone
		{
			// Objects destroyed since entering compare equal to null and are skipped.
			if(obj != null)
			{
				obj.SendMessage("OnExitConveyor", this, SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	public virtual void Update () {
	}
} // class Conveyor
