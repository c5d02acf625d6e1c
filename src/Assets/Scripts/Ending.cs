/*
 * Plays the ending slideshow once cued. CueToShow marks it, and the next OnCurtainsClosed, wired
 * up in Start, starts the Play coroutine: fade out the game music, then show each slide for 7.57
 * seconds between curtain open and close while Update drifts and zooms it, then hide and tell
 * GameController the ending is done.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Ending : MonoBehaviour {
	[System.NonSerialized]
	public static Ending main;

	public List<Texture> slides = new List<Texture>();
	public float scrollSpeed = 0.02f, zoomSpeed = 0.01f;
	public AudioSource music;
	public bool debugRush;
	
	Vector3 scrollDir;
	Vector3 origPosition;
	string state = "hidden";

	IEnumerator Play()
	{
		MusicManager.main.FadeOut();
		yield return new WaitForSeconds(3);
		music.Play();
		for(int i=0; i<slides.Count; ++i)
		{
			FadeCurtains.main.Open();
			guiTexture.texture = slides[i];
			transform.localScale = new Vector3(1, 1, 1);
			transform.position = origPosition;
			scrollDir = new Vector3(Random.value - 0.5f, Random.value - 0.5f, Random.value-0.5f).normalized;
			yield return new WaitForSeconds(7.571429f);
			// Closing the curtains here fires OnCurtainsClosed again, but state is already shown,
			// so no second coroutine starts.
			FadeCurtains.main.Close();
			yield return new WaitForSeconds(1);
		}
		Hide();
		yield return new WaitForSeconds(3f);
		state = "hidden";
		GameController.Singleton.OnEndingDone();
	}

	// signal that ending should show up as soon as our curtains close	
	public virtual void CueToShow()
	{
		if(state == "hidden")
			state = "cued";
	}
	
	public virtual void Hide()
	{
		Debug.Log("hide called!");
		guiTexture.texture = null;
		music.Stop();
	}
	
	public virtual void OnCurtainsClosed()
	{
		if(state == "cued")
		{
			StartCoroutine(Play());
			state = "shown";
		}
	}

	public virtual void Awake()
	{
		// Only one instance may exist, since main is a static singleton.
		Utils.Assert(main == null);
		main = this;
		origPosition = transform.position;
	}

	// Use this for initialization
	public virtual void Start () {
		Utils.Connect(this, FadeCurtains.main, "OnCurtainsClosed");
		Hide();
	}
	
	// Update is called once per frame
	public virtual void Update () {
		if(state == "shown")
		{
			transform.position += Time.deltaTime * scrollDir * scrollSpeed;
			transform.localScale += Time.deltaTime * new Vector3(zoomSpeed, zoomSpeed, zoomSpeed);
		}
	}
}
