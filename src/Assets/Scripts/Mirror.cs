/*
 * Acts as a pickup: when a PlayerControl enters the trigger, it plays a sound, optionally posts
 * its position to the tracker as a JSON event, and flies to flyTarget over flySecs. It then hands
 * itself to receiver via OnGetMirror and destroys its GameObject.
 */
using System;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(Collider))]
public class Mirror : MonoBehaviour {
	public GameObject receiver;
	public AudioClip onGetSound;
	public float flySecs = 0.5f;
	public Transform flyTarget;
	public Camera mainCam;
	public Tracking tracker;

	/// <summary>
	/// Stays active until picked up; flying blocks further triggers.
	/// </summary>
	string state = "active";
	float flyStartTime;
	Vector2 flyStartPos;

	// Use this for initialization
	public virtual void Start () {
		
	}
	
	// Update is called once per frame
	public virtual void Update () {
		if(state == "flying") {
			// Eases in by squaring the elapsed fraction. With flySecs 0.5, after 0.25 s the
			// fraction is 0.5 and the mirror is a quarter of the way there.
			float timePassed = (Time.time - flyStartTime) / flySecs;
			if(timePassed < 1) transform.position = Vector2.Lerp(flyStartPos, flyTarget.position, Mathf.Pow(timePassed, 2));
			else {
				transform.position = flyTarget.position;
				receiver.SendMessage("OnGetMirror", GetComponent(typeof(Mirror)));
				GameObject.Destroy(this.gameObject);
			}
		}
	}

	public virtual void OnTriggerEnter(Collider other) {
		if(state == "active") {
			PlayerControl pc = (PlayerControl)other.GetComponent(typeof(PlayerControl));
			if(pc != null) {
				AudioSource.PlayClipAtPoint(onGetSound, transform.position);
				state = "flying";
				flyStartTime = Time.time;
				flyStartPos = transform.position;
				if(tracker != null) {
					var w = new ToStringJsonWriter();
					w.WriteObjectStart();
					w.Write("mirrorPos", Utils.ToVector2(transform.position));
					w.WriteObjectEnd();
					tracker.PostEvent("gotMirror", w.GetString());
				}
			}
		}
	}
}
