/*
 * Plays music with volume envelopes. FadeableSource moves a level between 0 and 1 by attack,
 * release or a timed fade, and sets its AudioSource volume to level times maxVolume on each
 * Update. MusicClip builds a looping source from the normal attribute of an XML clip node.
 * ClipGroup reads clips and forwards level start, level end, FX switching and per-frame updates to
 * each one.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

[Serializable]
public class FadeableSource {
	public float attack, release;
	public string state;
	public float level;
	public float maxVolume;
	public AudioSource src;
	public bool stopOnFadeOut;

	/// <summary>
	/// Drives only the timed fade state; FadeTo seeds it from the current level.
	/// </summary>
	SlidingValue fadedLevel = new SlidingValue();
	public float fadeTargetLevel, fadeSpeed;

	public FadeableSource(AudioSource _src, float _attack, float _release, float _maxVolume) {
		attack = _attack;
		release = _release;
		state = "sustain";
		src = _src;
		maxVolume = _maxVolume;
		level = 0;
	}

	public virtual void Play() {
		src.Play();
	}

	public virtual void SetMaxVolume(float _max) {
		maxVolume = _max;
	}

	public virtual void SetStopOnFadeOut(bool val) {
		stopOnFadeOut = val;
	}

	public virtual void SetLevel(float _lev) {
		level = _lev;
	}

	public virtual void FadeIn() {
		state = "attack";
	}

	public virtual void FadeTo(float targetLevel, float secs) {
		fadedLevel.Set(level);
		fadedLevel.SlideTo(targetLevel, secs);
		state = "fade";
	}

	public virtual void FadeOut() {
		state = "release";
	}

	public virtual void Stop() {
		src.Stop();
	}

	public virtual float GetLevel() { return level; }

	/// <summary>
	/// Attack adds dt/attack per call, so with attack 2 and dt 0.5 the level rises by 0.25 per
	/// update and reaches full after 2 seconds. A non-positive time jumps straight to the end, and
	/// the volume is written on every call whatever the state.
	/// </summary>
	public virtual void Update(float dt) {
		if(state == "attack") {
			if(attack <= 0) level = 1;
			else level += dt / attack;

			if(level >= 1) {
				state = "sustain";
				level = 1;
			}
		} else if(state == "release") {
			if(release <= 0) level = 0;
			else level -= dt / release;

			// Release ends in stopped; the source is halted only when stopOnFadeOut is set,
			// otherwise it keeps playing silently.
			if(level <= 0) {
				state = "stopped";
				level = 0;
				if(stopOnFadeOut) src.Stop();
			}
		} else if(state == "fade") {
			fadedLevel.Update(dt);
			level = fadedLevel.Get();
			if(!fadedLevel.GetIsSliding()) state = "sustain";
		}

		src.volume = level * maxVolume;
	}
}

[Serializable]
public class MusicClip {
	/// <summary>
	/// Defaults copied into each FadeableSource when a clip is read; changing them later leaves
	/// existing sources unchanged.
	/// </summary>
	[NonSerialized]
	public static float allMaxVolume = 1;
	[NonSerialized]
	public static float allAttackTime = 2.0f;
	[NonSerialized]
	public static float allReleaseTime = 2.0f;

	public FadeableSource normal, fx;
	public bool isMuted;

	public MusicClip() {
		isMuted = false;
	}

	public virtual void ReadXML(XmlReader node, Transform parent) {
		if(node == null) return;

		// The normal attribute is a Resources path. On success, a child object at the parent's
		// origin gets a looping source built with the shared defaults.
		AudioClip normalClip = Resources.Load(node.GetAttribute("normal")) as AudioClip;
		if(normalClip == null) Debug.LogError("Could not load " + node.GetAttribute("normal"));
		else {
			GameObject normalObj = new GameObject();
			normalObj.transform.parent = parent;
			normalObj.transform.localPosition = new Vector3(0, 0, 0);
			normalObj.name = "normalClip";
			
			AudioSource src = (AudioSource)normalObj.AddComponent(typeof(AudioSource));
			src.clip = normalClip;
			src.loop = true;
			normal = new FadeableSource(src, allAttackTime, allReleaseTime, allMaxVolume);
		}
	}

	/// <summary>
	/// Restarts playback from silence and keeps the source running after it fades out.
	/// </summary>
	public virtual void OnLevelStart() {
		normal.Play();
		normal.SetLevel(0);
		normal.FadeIn();
		normal.SetStopOnFadeOut(false);
	}

	public virtual void OnLevelEnd() {
		normal.FadeOut();
		normal.SetStopOnFadeOut(true);
	}

	public virtual void Update(float dt) {
		normal.Update(dt);
	}

	public virtual void SetUseFX(bool useFX) {
		if(useFX) {
			normal.FadeOut();
			fx.FadeIn();
		} else {
			fx.FadeOut();
			normal.FadeIn();
		}
	}
}

[Serializable]
public class ClipGroup {
	public List<MusicClip> clips;

	public ClipGroup() {
		clips = new List<MusicClip>();
	}

	public virtual void ReadXML(XmlReader node, Transform parent) {
		// Advances to the next clip element and reads only that one, because of the break.
		while(node.ReadToFollowing("clip")) {
			MusicClip clip = new MusicClip();
			clip.ReadXML(node, parent);
			clips.Add(clip);
			break;
		}
	}
	
	public virtual void OnLevelStart() {
		foreach(MusicClip mc in clips)
			mc.OnLevelStart();
	}

	public virtual void OnLevelEnd() {
		foreach(MusicClip mc in clips)
			mc.OnLevelEnd();
	}

	public virtual void SetUseFX(bool useFX) {
		foreach(MusicClip mc in clips)
			mc.SetUseFX(useFX);
	}

	public virtual void Update(float dt) {
		foreach(MusicClip mc in clips)
			mc.Update(dt);
	}
}
