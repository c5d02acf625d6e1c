using UnityEngine;
using System;

public class SecretHead : MonoBehaviour {
	public string input = string.Empty;
	public string code = "vexa";
	public GameObject head;			// set in inspector

	public virtual void Start() {
		// make invisible at start
		head.SetActive(false);
	}
	
	private void Unlock() {
		head.SetActive(true);
	}

	public virtual void Update() {
		input += Input.inputString;

		// The match is checked before trimming, so the code is found even when a frame's input
		// adds extra characters.
		if (input.IndexOf(code) != -1) Unlock();  // this doesn't take into account typos

		// Only the last code.Length characters are kept, so the code must be typed consecutively.
		if (input.Length > code.Length)
			input = input.Substring(input.Length-code.Length, code.Length);
		Debug.Log(input);
	}
}
