// Stand-in for 2D Toolkit's tk2dAnimatedSprite (tk2d, a paid Unity plug-in, not to
// be had here): the names of its clips and the clip it plays; nothing is drawn.
using UnityEngine;

public class tk2dAnimatedSprite : MonoBehaviour
{
	public string[] clipNames = new string[0];
	public int clipId = 0;

	public virtual int GetClipIdByName (string name) {
		return System.Array.IndexOf(clipNames, name);
	}

	// plays the current clip
	public virtual void Play () {
		Play(clipId);
	}

	public virtual void Play (int id) {
		clipId = id;
	}
}
