using UnityEngine;
using System.Collections.Generic;

// Sends a message to each object connected for an event when the event is triggered.
// Connections are set in the inspector (with a message of their own) or by AddListener.
[System.Serializable]
public class Connectable : MonoBehaviour {

	[System.Serializable]
	public class Connection {
		public string eventName;
		public GameObject target;
		public string message;
	}

	public List<Connection> connections = new List<Connection>();

	
	public virtual void AddListener(GameObject listener, string eventName) {
		Connection c = new Connection();
		c.eventName = eventName;
		c.target = listener;
		c.message = eventName;
		connections.Add(c);
	}
	
	public virtual void TriggerEvent(string eventName) {
		for (int i = 0; i < connections.Count; i++) {
			Connection c = connections[i];
			if (c.eventName == eventName && c.target != null)
				c.target.SendMessage(c.message, gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
