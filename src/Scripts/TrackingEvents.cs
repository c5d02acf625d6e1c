/*
 * Holds a tracking event's category along with its data as JSON text.
 */
using UnityEngine;

[System.Serializable]
public class TrackingEvent {
	public string category;
	public string dataJson;

	public TrackingEvent(string _cat, string _dataJson) {
		category = _cat;
		dataJson = _dataJson;
	}
}
