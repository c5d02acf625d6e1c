using UnityEngine;
using System.Collections.Generic;

// profile for current game
// can reset it, finish levels, etc

[System.Serializable]
public class Profile : MonoBehaviour {

	static public Profile main;
	
	// state
	int[] level2group = new int[] { 0,0,0,0, 1,1,1,1, 2,2,2,2,2, 3,3,3, 4,4,4,4, 5, 6 };

	// ACCESSORS
	public int GetGroupNum(int levId) {
		// Out-of-range ids throw.
		return level2group[levId];
	}

	// counting from zero
	public int GetNumGroups() {
		return level2group[level2group.Length-1] + 1;
	}

	public int GetFirstLevel(int group) {
		// linear search for now
		for (var i=0; i<level2group.Length; i++)
			if (level2group[i] == group) return i;
		// Returns 0 when no level has that group, which looks the same as level 0.
		return 0;
	}
	public int GetLastLevel(int group) {
		for (var i=level2group.Length-1; i>=0; i--)
			if (level2group[i] == group) return i;
		return 0;
	}

	public bool IsLastLevelOfGroup(int levId) {
		return levId == GetLastLevel(GetGroupNum(levId));
	}

	// user's level completions
	public bool GetIsGroupFinished(System.Object group) {
		// Equals compares boxed values, so only an int argument can match an entry.
		for (var i=0; i<level2group.Length; i++)
			if (System.Object.Equals(level2group[i], group) && !HasBeatLevel(i))
				return false;
		return true;
	}
	public HashSet<int> GetUnfinishedLevelGroups() {
		// step 1: compute the set of all group nums that contain a non-beaten level
		var groupNums = new HashSet<int>();
		for (var i=0; i<level2group.Length; i++)
			if (!HasBeatLevel(i)) 
				groupNums.Add(GetGroupNum(i));

		// step 2: output any unfinished group
		foreach (int g in groupNums)
			Debug.Log("not beat group " + g);
		
		return groupNums;
	}
	public bool HasBeatLevel(int id) {
		// Stored as an int: 1 means beaten, and a missing key counts as not beaten.
		return PlayerPrefs.GetInt("beatLevel" + id, 0) == 1;
	}
	public bool IsLevelUnlocked(int id) {
		// Level 0 needs no stored flag.
		if (id == 0)
			return true;
		return PlayerPrefs.GetInt("levelAvail" + id, 0) == 1;
	}
	public bool CanSkipLevel(int levId) {
		// can't have any levels that aren't unlocked or haven't been beaten.
		return (!HasBeatLevel(levId)
		     && !IsLastLevelOfGroup(levId)
		     && !IsLevelUnlocked(levId+1));
	}
	// call this when gotStar or skipLevel.
	// Only call this if you know you've unlocked the next group!
	void MaybeUnlockNextLevel(int levId) {
		var currGroup = GetGroupNum(levId);
		var numGroups = GetNumGroups();
		
		// last level in last group?  can't do anything.  done w/ game.
		if (currGroup == numGroups-1)
			return;
		
		// Unlocks levId+1 unless levId ends its group while the group still has unbeaten levels.
		// No level in the last group unlocks anything.
		if (!IsLastLevelOfGroup(levId) || GetIsGroupFinished(currGroup)) {
			// unlock next level, either in current group, or first level in next group
			PlayerPrefs.SetInt("levelAvail" + (levId +1), 1);
			PlayerPrefs.Save();
		}
		// not the last level, so don't. sit tight for now!
	}
	
	// setters / modifiers
	public void OnBeatLevel(int levId) {
		PlayerPrefs.SetInt("beatLevel" + levId, 1);
		PlayerPrefs.Save();
		
		// maybe unlock next level
		MaybeUnlockNextLevel(levId);
	}
	public void OnPlayingLevel(int levId) {
		// record history
		PlayerPrefs.SetInt("currentLevelId", levId);
		// currentLevelId keeps only the latest level. playedLevel flags accumulate.
		PlayerPrefs.SetInt("playedLevel" + levId, 1);
		PlayerPrefs.Save();
	}
	// returns -1 if one does not exist
	public int GetLastPlayedLevel() {
		return PlayerPrefs.GetInt("currentLevelId", -1);
	}
	public int HasPlayedLevel(int levId) {
		return PlayerPrefs.GetInt("playedLevel" + levId, 0);
	}

	public void OnSkipLevel(int levId) {
		// maybe unlock next level
		MaybeUnlockNextLevel(levId);
	}
	
	
	// lifecycle
	public void Awake() {
		Utils.Assert(main == null);  // singleton
		main = this;
	}

	// debugging, deprecated
	public void Reset() {
		for (var i=0; i<level2group.Length; i++) {
			PlayerPrefs.SetInt("beatLevel" + i, 0);
			PlayerPrefs.SetInt("levelAvail" + i, 0);
			PlayerPrefs.SetInt("playedLevel" + i, 0);
			PlayerPrefs.SetInt("currentLevelId", -1);
			PlayerPrefs.Save();
		}
	}

	public void SkipLevel(int levId) {
		if (CanSkipLevel(levId)) {
		}
	}


	public bool HasBeatGame() {
		for (var i=0; i < level2group.Length; i++)
			if (!HasBeatLevel(i))
				return false;
		return true;
	}
}
