/// <summary>
/// A plain timer that turns elapsed time into a 0-1 fraction for animations; its owner must forward
/// Awake and Update to it. Update advances passed while playing. GetLinearFraction subtracts the
/// delay, divides by duration and clamps or wraps the result, and GetFraction can reshape it.
/// </summary>
[System.Serializable]
public class ParameterAnimation
{
	public float duration;
	public bool looping;
	public string tweening;
	public bool playOnAwake;
	public float delay;
	public bool debug;
	private float passed;
	private string state;
	public ParameterAnimation()
	{
		duration = 1;
		tweening = "linear";
		state = "idle";
	}
	public virtual float GetLinearFraction()
	{
		float rawFraction = UnityEngine.Mathf.Max(0, passed - delay) / duration;
		// For example, duration 2, delay 0.5 and passed 3.5 give raw 1.5, which is clamped to 1,
		// or wrapped to 0.5 when looping.
		return (!looping)?UnityEngine.Mathf.Clamp(rawFraction, 0, 1):rawFraction % 1;
	}
	public virtual void SetLinearFraction(float value)
	{
		// The value is clamped, so this cannot set a point past the end even when looping.
		passed = UnityEngine.Mathf.Clamp(value, 0, 1) * duration + delay;
	}
	public virtual float GetFraction()
	{
		float result;
		float linearFraction = GetLinearFraction();
		if (tweening == "sincycle")
		{
			// Maps 0..1 onto -π/2..3π/2, so the output rises from 0 to 1 and falls back to 0;
			// linear 0.5 gives sin(π/2), which is 1.
			float sinInput = (1 - linearFraction) * -1.5707964f + linearFraction * 4.712389f;
			result = UnityEngine.Mathf.Sin(sinInput) * 0.5f + 0.5f;
		}
		else
			result = linearFraction;
		return result;
	}
	public virtual void Play()
	{
		passed = 0;
		state = "playing";
	}
	public virtual bool IsPlaying()
	{
		return state == "playing";
	}
	public virtual void Stop()
	{
		passed = 0;
		state = "idle";
	}
	public virtual void Pause()
	{
		state = "idle";
	}
	public virtual void Unpause()
	{
		state = "playing";
	}
	public virtual void Awake()
	{
		passed = 0;
		if (playOnAwake)
			Play();
	}
	public virtual void Update()
	{
		if (state == "playing")
		{
			passed += UnityEngine.Time.deltaTime;
			// Non-looping playback pauses once past delay plus duration but keeps passed, so the
			// fraction stays at 1.
			if (!(passed - delay <= duration) && !looping)
				Pause();
		}
	}
}
