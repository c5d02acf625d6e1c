/*
 * In-game corner menu whose GUIText items grow by two font points on hover. A string state
 * switches between active and hidden; Start registers the six item listeners and then hides the
 * menu, and while active Update lets the mouse manager pick the hovered item and runs that item's
 * action on a left click, or hides the menu on the Menu button.
 */
using UnityEngine;
using System.Collections.Generic;

class ItemListener : MouseEventManager.GUITextListener
{
	public int origFontSize = 16; // default reset if not set during construction
	public ItemListener(GUIText text) : base(text) {origFontSize = text.fontSize;}
	public override void OnMouseEnter()
	{
		text.fontSize = origFontSize + 2;
	}
	public override void OnMouseExit()
	{
		text.fontSize = origFontSize;
	}
}

public class CornerMenu : MonoBehaviour {
	private MouseEventManager mouseMgr = new MouseEventManager();
	private List<MouseEventManager.Listener> mouseListeners = new List<MouseEventManager.Listener>();
	
	public GameController game; 
	public tk2dAnimatedSprite flapAnim; // child
	public MusicManager music;
	public Profile profile;
	public AudioClip errorSound;
	string state = "uninit";
	
	private GameObject GetChild(string name)
	{
		Transform child = transform.Find(name);
		return child.gameObject;
	}
	
	private GUIText GetItem(string name)
	{
		return (GUIText)GetChild(name).GetComponent(typeof(GUIText));
	}
	
	
	public virtual void Start()
	{
		// The manager gets the same list object that the following lines fill.
		mouseMgr.SetTargets(mouseListeners);
		mouseListeners.Add(new ItemListener(GetItem("back"))); // names must match gameobject
		mouseListeners.Add(new ItemListener(GetItem("credits")));
		mouseListeners.Add(new ItemListener(GetItem("music")));
		mouseListeners.Add(new ItemListener(GetItem("reset")));
		mouseListeners.Add(new ItemListener(GetItem("select")));
		mouseListeners.Add(new ItemListener(GetItem("skip")));
		EnterHidden();
	}
	
	public virtual void EnterActive()
	{
		if(state == "active")
			return;

		gameObject.SetActive(true);
		state = "active";
		flapAnim.gameObject.SetActive(true);
		flapAnim.Play();
		
		int levelid = game.GetCurrentLevelId();
		// The skip label is recomputed on every opening because CanSkipLevel is asked about the
		// current level.
		if(profile.CanSkipLevel(levelid)) GetItem("skip").text = "Skip Level";
		else GetItem("skip").text = "(Can't Skip)";
	}
	public virtual bool GetIsActive()
	{	
		return state == "active";
	}
	
	public virtual void EnterHidden()
	{
		if(state == "hidden")
			return;

		state = "hidden";
		// ensure no text is selected, otherwise masking it will cause it to not hover. hacky bleh
		foreach(ItemListener item in mouseListeners) item.OnMouseExit();
		gameObject.SetActive(false);
		flapAnim.gameObject.SetActive(false);
		
		// Start reaches this from the uninit state, so the game is told the menu closed once at
		// startup too.
		game.OnMenuClosed();
	}
	
	
	public virtual void Update () {
		if(state == "active")
		{
			mouseMgr.Update();
			var activeItem = mouseMgr.GetCurrentTarget() as ItemListener;
			if(Input.GetMouseButtonDown(0) && activeItem != null)
			{
				// Items are told apart by their GameObject names, which must match those
				// registered in Start.
				string name = activeItem.text.gameObject.name;
				if(name == "back")
					EnterHidden();
					
				else if(name == "music")
					music.OnToggleMuteMusic();
					
				else if(name == "reset")
					game.ResetLevel();
					
				else if(name == "select")
				{
					game.FadeToLevelSelect(false);
				}
				
				else if(name == "skip")
				{
					// Skippability is checked again at click time; a refused skip only plays
					// errorSound at the main camera.
					if(profile.CanSkipLevel(game.GetCurrentLevelId()))
					{
						profile.OnSkipLevel(game.GetCurrentLevelId());
						game.FadeToLevelSelect(false);
					}
					else AudioSource.PlayClipAtPoint(errorSound, Camera.main.transform.position);
				}
				
			}
			else if(Input.GetButtonDown("Menu"))
				EnterHidden();
		}
	}
} // class CornerMenu
