using UnityEngine;
using System.Collections.Generic;

// Keeps the game's analytics events (startLevel, gotKey, reflect, ...) in order and logs them.
// No analytics server can be had here, so nothing is sent anywhere.
[System.Serializable]
public class Tracking : MonoBehaviour {
	public List<TrackingEvent> events = new List<TrackingEvent>();

	
	public virtual void PostEvent(string category, string dataJson) {
		events.Add(new TrackingEvent(category, dataJson));
		Debug.Log("Tracking " + category + ": " + dataJson);
	}
}
