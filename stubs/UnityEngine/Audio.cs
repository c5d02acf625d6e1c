// Stand-in for the Unity engine (UnityEngine), which can't be had here: audio, a device's stand-in.
// Sources keep their clip, volume and pan and whether they play; PlayClipAtPoint logs the clip it plays.
namespace UnityEngine
{
	public class AudioClip : Object { }

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public bool loop;
		public float volume = 1;
		public float pan;
		bool playing;

		public bool isPlaying { get { return playing; } }
		public void Play() { playing = true; }
		public void Stop() { playing = false; }

		public static void PlayClipAtPoint(AudioClip clip, Vector3 position) {
			Debug.Log("sound: " + (clip != null ? clip.name : "(none)"));
		}
	}

	public class AudioReverbZone : Behaviour
	{
		public float maxDistance = 20;
	}
}
