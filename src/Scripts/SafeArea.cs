/*
 * Tells the game controller that the player has fallen out when the player leaves this trigger.
 */
using UnityEngine;

[System.Serializable]
public class SafeArea : MonoBehaviour {
	public GameController controller;
	
	public void OnTriggerExit(Collider other) {
		PlayerControl p = (PlayerControl) other.GetComponent(typeof(PlayerControl));

		if (p != null) {
			Debug.Log("player fallout");
			controller.SendMessage("OnPlayerFallout");
		}
	}
}
