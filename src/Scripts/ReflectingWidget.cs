/*
 * Shows a widget while the game is in reflect mode and keeps it on the mirror's position and
 * angle. Awake hides its graphic, the reflect-mode handlers fade it in or out, and Update tracks
 * the mirror only while the state is "shown".
 */
using UnityEngine;

[System.Serializable]
public class ReflectingWidget : MonoBehaviour {

	public GameController game;
	public GameObject gfx;

	string state = "hidden";

	
	public void Awake() {
		((Renderer)gfx.GetComponent(typeof(Renderer))).enabled = false;
	}
	
	public void OnEnterReflectMode(GameController game) {
		state = "shown";
		((Renderer)gfx.GetComponent(typeof(Renderer))).enabled = true;
		((FadeAnim)gfx.GetComponent(typeof(FadeAnim))).FadeIn();
	}
	
	public void OnExitReflectMode(GameController game) {
		state = "hidden";
		((FadeAnim)gfx.GetComponent(typeof(FadeAnim))).FadeOut();
	}
	
	
	public void Update() {
		if (state == "shown") {
			// update state
			var oldZ = transform.position.z;
			// (update position, keep z)
			transform.position = game.GetMirrorPos();
			// The widget keeps its own z value, so only the mirror's x and y are copied.
			Vector3 pos = transform.position;
			pos.z = oldZ;
			transform.position = pos;

			// update angle
			Vector3 angles = transform.eulerAngles;
			// GetMirrorAngle is in radians, while eulerAngles takes degrees.
			angles.z = Mathf.Rad2Deg * game.GetMirrorAngle();
			transform.eulerAngles = angles;
		}
	}
}
