/*
 * Runs the level-select screen as a string-keyed state machine driven by curtain fades. CueToShow
 * arms it, and each OnCurtainsClosed callback advances it from cued or switchingGroups to an
 * optional title card and then to shown, or tears it down after a level is chosen. While shown,
 * InitObjects clones the current group's widget prefab for each unlocked level, lays footprint
 * trails between the icons, and registers mouse listeners. Update polls those listeners to label
 * the hovered icon or arrow and react to the ReflectToggle button. Group changes adjust
 * currentGroup and then close the curtains, so the rebuild happens while the screen is hidden.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class LevelSelect : MonoBehaviour {
	/// <summary>
	/// Single instance, set in Awake, which asserts that no other instance has been set first.
	/// </summary>
	[NonSerialized]
	public static LevelSelect main;
	public GUIText levelNumber, mainText;
	public AudioClip notBeatErrorSound;
	public AlphaHierarchy skyDecor;
	public AudioClip enterLevelSound;
	public Vector3 wsLevelNumberOffset = new Vector3(0,-1,0);
	public float widgetSpacing = 1.0f;
	public GameObject nextIcon, prevIcon;
	public Profile profile;
	public Transform printsStart, printsEnd;
	public FootprintsPathGen printsGen = new FootprintsPathGen();

	GameController game;

	List<GameObject> widgetPrefabs = new List<GameObject>(),
		widgets = new List<GameObject>();
	List<GameObject> printsAnims = new List<GameObject>();
	MouseEventManager mouseMgr;
	List<MouseEventManager.Listener> mouseListeners = new List<MouseEventManager.Listener>();

	/// <summary>
	/// One of hidden, cued, switchingGroups, titlecard, shown or fadingToLevel; Update and
	/// OnCurtainsClosed branch on it.
	/// </summary>
	string state = "hidden";

	int currentGroup = -1;
	bool keepGroupOnShow = false;
	/// <summary>
	/// Time InitObjects last ran; Update ignores mouse input for the first 0.1 seconds after it.
	/// </summary>
	float showTime;

	List<GameObject> storyItems = new List<GameObject>(),
		beatStoryItems = new List<GameObject>();

	/// <summary>
	/// Whether the next curtain close from cued or switchingGroups shows a title card first; once a
	/// show skips the card, this is set true, so later group switches show one.
	/// </summary>
	bool showTitleCard;

	public virtual void Awake() {
		Utils.Assert(main == null);
		main = this;

		game = GameController.Singleton;
		if(game == null) Debug.LogError("could not find gameController!");
		
		// Looks up one child per group named levelwidget1, levelwidget2 and so on. Only children
		// with a LevelIcon become prefabs, and they are hidden so that only their clones appear.
		for(int i = 0; i < profile.GetNumGroups(); i++) {
			string findName = "levelwidget" + (i+1).ToString("0");
			Transform trn = transform.Find(findName);
			if(trn == null) Debug.LogError("could not find " + findName);
			GameObject widgetPrefab = trn.gameObject;
			if(widgetPrefab != null && widgetPrefab.GetComponent(typeof(LevelIcon)) != null) {
				widgetPrefabs.Add(widgetPrefab);
				widgetPrefab.SetActive(false);
			}
		}
	}

	// Use this for initialization
	public virtual void Start () {
		DeinitObjects();

		// Starts on the group holding the last played level, or on group 0 if no level has been
		// played.
		currentGroup = GetLastPlayedGroup();

		// Subscribes to the curtain's close callback, which drives the transitions in
		// OnCurtainsClosed.
		Utils.Connect(this, FadeCurtains.main, "OnCurtainsClosed");
	}
	
	/// <summary>
	/// Destroys the cloned icons, clears the listeners and footprint trails, then deactivates every
	/// direct child, including the prefab templates and both arrows.
	/// </summary>
	public virtual void DeinitObjects() {
		foreach(GameObject widget in widgets) GameObject.Destroy(widget);
		widgets.Clear();
		mouseListeners.Clear();
		printsGen.Clear();

		//turn all children off
		foreach(Transform trn in this.transform)
			trn.gameObject.SetActive(false);
	}

	/// <summary>
	/// Callers change currentGroup first; the rebuild waits for OnCurtainsClosed.
	/// </summary>
	public virtual void SwitchGroups() {
		FadeCurtains.main.Close();
		state = "switchingGroups";
	}

	/// <summary>
	/// Runs when the curtains finish closing, while the screen is covered, so objects can be
	/// swapped unseen; states not listed here ignore the call.
	/// </summary>
	public virtual void OnCurtainsClosed() {
		if (state == "cued" || state == "switchingGroups") {
			DeinitObjects();
			if (showTitleCard) {
				state = "titlecard";
				TitleCards.main.Show();
			} else {
				showTitleCard = true;
				InitObjects();
				state = "shown";
			}
			
			FadeCurtains.main.Open();
		} else if (state == "titlecard") {
			TitleCards.main.Hide();

			InitObjects();
			state = "shown";
			FadeCurtains.main.Open();
		} else if (state == "fadingToLevel") {
			DeinitObjects();
			state = "hidden";
		}
	}

	public virtual int GetCurrentGroup() { return currentGroup; }
	public virtual int GetFirstLevel() { return profile.GetFirstLevel(GetCurrentGroup()); }
	public virtual int GetLastLevel() { return profile.GetLastLevel(GetCurrentGroup()); }

	public virtual int GetLastPlayedGroup() {
		int lastPlayedLevel = profile.GetLastPlayedLevel();
		return (lastPlayedLevel != -1) ? profile.GetGroupNum(lastPlayedLevel) : 0;
	}

	/// <summary>
	/// Only takes effect from hidden; the screen appears on the next curtain close, which this
	/// method does not trigger.
	/// </summary>
	public virtual void CueToShow(bool showTitleCard) {
		if (state == "hidden") {
			state = "cued";
			this.showTitleCard = showTitleCard;
		}
	}

	void InitObjects() {
		state = "shown";
		showTime = Time.time;

		foreach (Transform trn in transform) {
			trn.gameObject.SetActive(true);
		}

		int firstLevel = GetFirstLevel();
		int lastLevel = GetLastLevel();
		int numShown = (lastLevel - firstLevel + 1);

		GameObject groupPrefab = widgetPrefabs[currentGroup];

		//create level icons
		mouseMgr = new MouseEventManager();
		mouseListeners.Clear();
		mouseMgr.SetTargets(mouseListeners);

		foreach(GameObject icon in widgetPrefabs) icon.SetActive(false);
		// Slots are laid out for every level in the group, locked ones included, centred on this
		// object's x. With spacing 1 and levels 10 to 14, widgetOffset is 4 and the x offsets are
		// -2, -1, 0, 1, 2; a locked level leaves its slot empty.
		float widgetOffset = widgetSpacing * (numShown-1);
		for(int i = firstLevel; i <= lastLevel; i++) {
			if(!profile.IsLevelUnlocked(i)) continue;

			float xOffset = -widgetOffset/2 + (i-firstLevel) * widgetSpacing;
			Vector3 orig = groupPrefab.transform.position;
			Vector3 iconPos = new Vector3( transform.position.x + xOffset, orig.y, orig.z);
			GameObject clone = (GameObject)GameObject.Instantiate(
				groupPrefab, iconPos, groupPrefab.transform.rotation
			);
			clone.transform.parent = transform;
			// Each clone's LevelIcon gets the zero-based level id and its beaten flag; Update
			// displays the id plus one.
			clone.SetActive(true);
			((LevelIcon)clone.GetComponent(typeof(LevelIcon))).levelId = i;
			((LevelIcon)clone.GetComponent(typeof(LevelIcon))).OnIsBeatenChanged(profile.HasBeatLevel(i));
			widgets.Add(clone);
			mouseListeners.Add(new IconMouseListener((LevelIcon)clone.GetComponent(typeof(LevelIcon))));
		}

		prevIcon.SetActive(false);
		nextIcon.SetActive(false);
		
		// The previous arrow shows for any group after the first; the next arrow shows only when
		// this group is finished and another group follows.
		if(currentGroup > 0) {
			prevIcon.SetActive(true);
			mouseListeners.Add(new ArrowListener(prevIcon));
		}
		if(currentGroup < profile.GetNumGroups() - 1 && profile.GetIsGroupFinished(GetCurrentGroup())) {
			nextIcon.SetActive(true);
			mouseListeners.Add(new ArrowListener(nextIcon));
		}

		if(profile.HasBeatGame())
			mainText.text = "Congrats, you finished the game!\nTry replaying levels and pressing F";
		else mainText.text = string.Empty;

		/*print animation*/

		//create footsteps, wlog positions
		printsAnims.Clear();

		// Each trail runs from the previous point to the next icon, at printsStart's height.
		// printsAnims holds one trail per created icon, in order, and start ends up as the last of
		// them.
		Vector3 lastPos = printsStart.position;
		GameObject start = null;
		foreach(GameObject icon in widgets) {
			Vector3 iconPos = icon.transform.position;
			iconPos.y = lastPos.y;
			start = printsGen.Create(transform, lastPos, iconPos);
			printsAnims.Add(start);
			lastPos = iconPos;
		}

		//leap across the island for them
		if(
			profile.GetIsGroupFinished(GetCurrentGroup()) && 
			GetCurrentGroup() != profile.GetNumGroups()-1
		) {
			// For a finished group that has a following group, an extra trail leaps from the last
			// icon to printsEnd. If the next group's first level (lastLevel + 1) has been played,
			// the leap is shown already complete; otherwise the trail into the last icon plays.
			GameObject end = printsGen.Create(transform, lastPos, printsEnd.position);
			printsAnims.Add(end);

			//set the skip animation for the leap
			if(profile.HasPlayedLevel(lastLevel+1) != 0) {
				end.SetActive(true);
				end.SendMessage("Stop");
				end.SendMessage("SkipToEnd");
			} else {
				start.SetActive(true);
				start.SendMessage("Play");
			}
		}

		//set the skip animation for the beaten ones
		for(int i = firstLevel; i <= lastLevel; i++) {
			if(!profile.IsLevelUnlocked(i)) continue;

			// Trails into levels not yet played animate; trails into played levels jump straight
			// to their end.
			GameObject mark = printsAnims[i - firstLevel];
			if(profile.HasPlayedLevel(i) == 0) {
				mark.SetActive(true);
				mark.SendMessage("Play");
			} else {
				mark.SetActive(true);
				mark.SendMessage("Stop");
				mark.SendMessage("SkipToEnd");
			}
		}
	}
	
	// Update is called once per frame
	public virtual void Update () {
		// On the title card, a click closes the curtains, and OnCurtainsClosed then hides the card
		// and builds the screen.
		if(state == "titlecard") {
			if(Input.GetMouseButtonDown(0)) FadeCurtains.main.Close();
		} else if(state == "shown") {
			// Cleared every frame and set again only while an icon or arrow is hovered.
			levelNumber.text = string.Empty;

			if(Time.time - showTime < 0.1f) return;

			mouseMgr.Update();

			var hoveredIcon = mouseMgr.GetCurrentTarget() as IconMouseListener;
			var hoveredArrow = mouseMgr.GetCurrentTarget() as ArrowListener;

			if(hoveredIcon != null) {
				int i = hoveredIcon.icon.levelId;
				levelNumber.text = string.Empty + (i+1);
				
				Vector3 worldPos = hoveredIcon.icon.transform.position;
				// The label sits 0.5 units above the top of the hovered bounds, converted to
				// viewport coordinates, which GUIText positions use; its own z is kept.
				worldPos.y = hoveredIcon.GetBounds().max.y + 0.5f;
				Vector3 screenPos = Camera.main.WorldToViewportPoint(worldPos);
				levelNumber.transform.position = new Vector3(
					screenPos.x, screenPos.y,
					levelNumber.transform.position.z
				);

				// Choosing a level cues it in the GameController and closes the curtains;
				// fadingToLevel makes the next curtain close tear this screen down.
				if(Input.GetButtonDown("ReflectToggle")) {
					game.CueLevelStart(i);
					FadeCurtains.main.Close();
					AudioSource.PlayClipAtPoint(enterLevelSound, new Vector3(0,0,0));
					state = "fadingToLevel";
				}
			} else if(hoveredArrow != null) {
				levelNumber.text = hoveredArrow.arrow == nextIcon ? ">>" : "<<";

				Vector3 worldPos = hoveredArrow.arrow.transform.position;
				worldPos.y = hoveredArrow.GetBounds().max.y + 0.5f;
				Vector3 screenPos = Camera.main.WorldToViewportPoint(worldPos);
				levelNumber.transform.position = new Vector3(
					screenPos.x, screenPos.y,
					levelNumber.transform.position.z
				);

				if(Input.GetButtonDown("ReflectToggle")) if(hoveredArrow.arrow == nextIcon && currentGroup < profile.GetNumGroups()-1) {
					// Completion is checked again here. If the group is unfinished, each unbeaten
					// icon flashes an error and the error sound plays instead of switching groups.
					if(profile.GetIsGroupFinished(currentGroup)) {
						currentGroup++;
						SwitchGroups();
					} else {
						//display "you need to complete" error msg
						foreach(GameObject icon in widgets) {
							LevelIcon lvlIcon = (LevelIcon)icon.GetComponent(typeof(LevelIcon));
							if(!profile.HasBeatLevel(lvlIcon.levelId))
									lvlIcon.OnNotBeatError();
						}
						AudioSource.PlayClipAtPoint(notBeatErrorSound, new Vector3(0,0,0));
					}
				} else if(hoveredArrow.arrow == prevIcon && currentGroup > 0) {
					currentGroup--;
					SwitchGroups();
				}
			}
		}
	}
}
