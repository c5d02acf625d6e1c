/*
 * Fades a screen in and out to match the game controller's state string. Each frame Update
 * compares GameController.GetState() with showingGameState and steps through the states hidden,
 * fadein, shown and fadeout. Show enables every child and starts fadeInAnim, and Hide starts
 * fadeOutAnim. During each fade the AlphaHierarchy local alpha follows the animation fraction, and
 * children are disabled once fade-out completes. Broadcast messages tell children when a show or
 * hide starts and ends, and no receiver is required.
 */
using UnityEngine;

[RequireComponent (typeof(AlphaHierarchy))]
public class GameScreen : MonoBehaviour {
	
	public ParameterAnimation fadeInAnim = new ParameterAnimation();
	public ParameterAnimation fadeOutAnim = new ParameterAnimation();
	public string showingGameState = "startscreen";

	private GameController game;
	
	private string state = "hidden";

	
	public void Awake () {
		game = (GameController)GameObject.Find("gameController").GetComponent(typeof(GameController));
	}
	
	public void Start () {
		GetComponent<AlphaHierarchy>().SetLocalAlpha(0, true);
		state = "hidden";
		foreach (Transform t in transform) {
			t.gameObject.SetActive(false);
		}
	}

	public void Hide () {
		state = "fadeout";
		fadeOutAnim.Play();
		BroadcastMessage("OnGameScreenHide", SendMessageOptions.DontRequireReceiver);
	}
	
	public void Show () {
		state = "fadein";
		fadeInAnim.Play();
		foreach (Transform t in transform) {
			t.gameObject.SetActive(true);
		}
		GetComponent<AlphaHierarchy>().SetLocalAlpha(0, true);
		BroadcastMessage("OnGameScreenShow", SendMessageOptions.DontRequireReceiver);
	}
	
	public void Update () {
		if (state == "shown") {
			if (game.GetState() != showingGameState) {
				Hide ();
			}
		} else if (state == "hidden") {
			if (game.GetState() == showingGameState) {
				Show ();
			}
		} else if (state == "fadeout") {
			fadeOutAnim.Update();
			GetComponent<AlphaHierarchy>().SetLocalAlpha(1-fadeOutAnim.GetFraction(), true);
			if (fadeOutAnim.GetFraction() >= 1) {
				state = "hidden";
				foreach (Transform t in transform) {
					t.gameObject.SetActive(false);
				}
				BroadcastMessage("OnGameScreenHidden", SendMessageOptions.DontRequireReceiver);
			}
		} else if (state == "fadein") {
			fadeInAnim.Update();
			GetComponent<AlphaHierarchy>().SetLocalAlpha(fadeInAnim.GetFraction(), true);
			// If the game state changes mid fade-in, the screen switches straight to fade-out, so
			// it never reaches shown for a state it no longer matches.
			if (game.GetState() != showingGameState) {
				Hide ();
			} else if (fadeInAnim.GetFraction () >= 1) {
				state = "shown";
				BroadcastMessage("OnGameScreenShown", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
}
