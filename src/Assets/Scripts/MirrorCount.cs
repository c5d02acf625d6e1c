/*
 * Draws a mirror counter beside the mouse cursor: each frame the text and icon are placed at pixel
 * offsets from the mouse, shifted by a PositionAnimation. OnCountChanged and OnNotEnoughError
 * replay that animation as a bump.
 */
using System;
using UnityEngine;

[Serializable]
public class MirrorCount : MonoBehaviour {
	public GameController game;
	public GUIText text;
	public float textZ = 0.1f;
	public GameObject icon;

	public Vector2 ssTextOffset = new Vector2(40, 0);
	public Vector2 ssIconOffset = new Vector2(20, 0);

	// Use this for initialization
	public virtual void Start () {
		((PositionAnimation)GetComponent(typeof(PositionAnimation))).passive = true;
	}
	
	// Update is called once per frame
	public virtual void Update () {
		// The animation offset is in world units. It is scaled by 50 into pixels for the
		// viewport-placed text and added directly to the icon's world position.
		Vector3 animOffset = ((PositionAnimation)GetComponent(typeof(PositionAnimation))).GetCurrentOffset();
		
		text.transform.position = Camera.main.ScreenToViewportPoint(
			Input.mousePosition + (Vector3)ssTextOffset + animOffset * 50);
		text.transform.position = new Vector3(text.transform.position.x, text.transform.position.y, textZ);
		
		float z = icon.transform.position.z;
		icon.transform.position = Camera.main.ScreenToWorldPoint(
			Input.mousePosition + (Vector3)ssIconOffset) + animOffset;
		icon.transform.position = new Vector3(
			icon.transform.position.x, icon.transform.position.y, z);
	}

	public virtual void OnCountChanged(int count) {
		// Free mode shows a smiley instead of the count.
		if(game.IsFreeMode()) text.text = ":)";
		else text.text = "x" + count;
		icon.SetActive(true);

		((PositionAnimation)GetComponent(typeof(PositionAnimation))).Play();
	}

	public virtual void OnNotEnoughError() {
		((PositionAnimation)GetComponent(typeof(PositionAnimation))).Play();
	}

	public virtual void Hide() {
		text.gameObject.SetActive(false);
		icon.gameObject.SetActive(false);
	}

	public virtual void Show() {
		text.gameObject.SetActive(true);
		icon.gameObject.SetActive(true);
	}
}
