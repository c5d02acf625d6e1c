/*
 * Shows a line of story text for the current level group on a GUIText, hidden at start.
 */
using UnityEngine;

// shows the little text for the first level
[System.Serializable]
public class TitleCards : MonoBehaviour {

	static public TitleCards main;

	// level groups
	private string[] group2text = {
		"I was lost, but had to keep moving.",
		"I was alone, with only myself to rely on.",
		"I was not prepared, but who really is?",
		"I could rest, but not for too long.",
		"I had no idea where I was headed.",
		"I had a feeling that this was it...",
		"But will I ever know for sure?"
	};


	public void Awake() {
		// Each instance overwrites main, so the last one to wake is the one that is reachable.
		main = this;
	}

	public void Start() {
		Hide();
	}

	public void Update() {}

	public void Hide() {
		((GUIText)this.GetComponent(typeof(GUIText))).enabled = false;
	}

	public void Show() {
		((GUIText)this.GetComponent(typeof(GUIText))).enabled = true;

		var currGroup = LevelSelect.main.GetCurrentGroup();
		// A group index past the end of the array leaves the previous text showing, but the
		// GUIText is still enabled.
		if (currGroup < group2text.Length)
			((GUIText)this.GetComponent(typeof(GUIText))).text = group2text[currGroup] + "\n\n(click)";
	}
}
