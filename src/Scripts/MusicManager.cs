/*
 * Keeps one music manager that loads clip groups from the config XML and moves a reverb zone along
 * its local x axis, both driven by game events. Start subscribes to the game controller's
 * Connectable for playing-state, reflect-mode and mute events, parses every "group" element into a
 * ClipGroup, and starts the first group. Each frame, every group is updated, and the two
 * SlidingValues are advanced. The music volume limit is then pushed only to the current group's
 * normal clips. The event handlers change groups, set slide targets and fade the clips.
 */
using UnityEngine;
using System.IO;
using System.Xml;
using System.Collections.Generic;

#pragma warning disable 109

[System.Serializable]
public class MusicManager : MonoBehaviour {
	static public MusicManager main;
	public TextAsset configXml;
	public AudioReverbZone reverb;

	/// <summary>
	/// Slides between maxDistance and 0; its value becomes the reverb zone's local x position each
	/// frame.
	/// </summary>
	SlidingValue reverbZoneDist = new SlidingValue();
	SlidingValue maxMusicVolume = new SlidingValue();
	bool isMuted = false;

	List<ClipGroup> groups = new List<ClipGroup>();
	int currGroup = -1;


	/// <summary>
	/// The Assert enforces a single instance, and main is set here so other scripts can reach it
	/// once Awake has run.
	/// </summary>
	public void Awake() {
		Utils.Assert(main == null);  // singleton
		main = this;
	}

	
	public void Start() {
		Connectable connectable = (Connectable)GameController.Singleton.GetComponent(typeof(Connectable));
		connectable.AddListener(gameObject, "OnEnterPlayingState");
		connectable.AddListener(gameObject, "OnExitPlayingState");
		connectable.AddListener(gameObject, "OnEnterReflectMode");
		connectable.AddListener(gameObject, "OnExitReflectMode");
		connectable.AddListener(gameObject, "OnToggleMuteMusic");

		// parse the config XML
		XmlReader xml = XmlReader.Create(new StringReader(configXml.text));
		// Each match leaves the reader on a group element, which ClipGroup.ReadXML consumes; the
		// config must hold at least one group, because groups[0] is used right after.
		while(xml.ReadToFollowing("group")) {
			ClipGroup g = new ClipGroup();
			g.ReadXML(xml, transform);
			groups.Add(g);
		}

		groups[0].OnLevelStart();
		currGroup = 0;

		// init reverb stuff
		reverbZoneDist.Set(reverb.maxDistance);
		reverbZoneDist.SetSpeed(reverb.maxDistance / 0.5f);

		// init music volume stuff
		maxMusicVolume.Set(1.0f);
		maxMusicVolume.SetSpeed(0.5f);
	}

	
	public void Update() {
		foreach(ClipGroup g in groups)
			g.Update(Time.deltaTime);


		reverbZoneDist.Update(Time.deltaTime);
		float reverbZoneX = reverbZoneDist.Get();
		Vector3 p = reverb.gameObject.transform.localPosition;
		p.x = reverbZoneX;
		reverb.gameObject.transform.localPosition = p;

		maxMusicVolume.Update(Time.deltaTime);

		// Mute is applied here every frame, so toggling it takes effect immediately and the
		// sliding limit keeps its own value underneath.
		float v = isMuted ? 0 : maxMusicVolume.Get();
		foreach(MusicClip mc in groups[currGroup].clips)
			mc.normal.SetMaxVolume(v);
	}

	
	/// <summary>
	/// Groups cycle by level id: for example, level 5 with 3 groups gives 5 % 3 = 2.
	/// </summary>
	public void OnEnterPlayingState(GameObject game) {
		int levId = ((GameController)game.GetComponent(typeof(GameController))).GetCurrentLevelId();

		// figure which group should be playing
		int newGroup = levId % groups.Count;

		if (newGroup >= groups.Count) newGroup = groups.Count-1;

		if (newGroup != currGroup) {
			if (currGroup != -1)
				groups[currGroup].OnLevelEnd();
			
			currGroup = newGroup;
			groups[currGroup].OnLevelStart();


			Debug.Log("Starting group " + currGroup);
		}

		// During play the music limit slides down to half; leaving play slides it back to 1.
		maxMusicVolume.SlideTo(0.5f);
	}

	
	public void OnExitPlayingState(GameObject game) {
		maxMusicVolume.SlideTo(1.0f);
	}
	
	
	public void OnEnterReflectMode(GameObject game) {
		reverbZoneDist.SlideTo(0);

		foreach(MusicClip mc in groups[currGroup].clips)
			mc.normal.FadeTo(0.5f, 0.5f);
	}

	
	public void OnExitReflectMode(GameObject game) {
		reverbZoneDist.SlideTo(reverb.maxDistance);

		foreach(MusicClip mc in groups[currGroup].clips)
			mc.normal.FadeTo(1, 0.5f);
	}
	
	public void FadeOut() {
		foreach(MusicClip mc in groups[currGroup].clips)
			mc.normal.FadeTo(0, 0.5f);
	}
	
	public void OnToggleMuteMusic() {
		isMuted = !isMuted;
	}
}
