using UnityEngine;


public class RotationSounds {
	public AudioClip[] clips;
	FadeableSource[] sources;
	public RotationSounds() {
	}

	public virtual void Init()
	{
		sources = new FadeableSource[clips.Length];
		// With 45° sectors, 8 clips cover a full turn. With fewer clips, indices wrap around.
		for(int i=0; i<clips.Length; ++i) // clips.length == 8
		{
			GameObject obj = new GameObject();
			AudioSource src = (AudioSource)obj.AddComponent(typeof(AudioSource));
			src.clip = clips[i];
			sources[i] = new FadeableSource(src, 0, 0.01f, 1f); 
			sources[i].SetStopOnFadeOut(true);
		}
	}
	
	public virtual void Play(float rads)
	{
		// normally, sin/cos of an angle is X of 0 deg, Y of 90. we rotate by -90 since our angles are X = 90 at pi/2
		rads -= Utils.HALFPI; 
		
		// pi/4 = 45 degrees. there is a sound every 45 degree rotation.
		// so, we add N*45 so that sources[0] that 0 rad = 0 deg is 0th sound
		int i = Mathf.RoundToInt(rads/Utils.QTRPI);
		while(i<0) i += sources.Length;
		// Negatives were wrapped first, because C# % keeps the sign of the dividend.
		int active = i%sources.Length;
		
		// left is x = -1, right is x = 1
		float x = Mathf.Cos(rads);
		// Only the active source is panned, from -1 (left) to 1 (right).
		sources[active].src.pan = x;
		
		for(int j=0; j<sources.Length; ++j)
		if(j == active)
		{
			sources[j].Play();
			sources[j].FadeIn();
		}
		else
		{
			// Sources are set to stop on fade out, so inactive clips go silent and stop.
			sources[j].FadeOut();
		}
	}

	public virtual void Update(float dt)
	{
		foreach(FadeableSource s in sources)
			s.Update(dt);
	}

} // RotationSounds
