using UnityEngine;

public class RigidbodyNeverSleep : MonoBehaviour {
	// Use this for initialization
	public virtual void Start () {

	}
	
	// Update is called once per frame
	public virtual void Update () {
		// Checked every frame, so a sleeping body wakes within one frame.
		if (rigidbody && rigidbody.IsSleeping()) rigidbody.WakeUp();
	}
}
