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
		duration = ( float)1;
		tweening = "linear";
		state = "idle";
	}
	public virtual float GetLinearFraction()
	{
		float rawFraction = (UnityEngine.Mathf.Max(( float)0, passed - delay)) / duration;
		return (!looping)?UnityEngine.Mathf.Clamp(rawFraction, ( float)0, ( float)1):rawFraction % (( float)1);
	}
	public virtual void SetLinearFraction(float value)
	{
		passed = UnityEngine.Mathf.Clamp(( float)value, ( float)0, ( float)1) * duration + delay;
	}
	public virtual float GetFraction()
	{
		float result;
		float linearFraction = GetLinearFraction();
		if (tweening == "sincycle")
		{
			float sinInput = (( float)1 - linearFraction) * (( float)(-1.5707964)) + linearFraction * (( float)4.712389);
			float sinFraction = UnityEngine.Mathf.Sin(sinInput) * (( float)0.5) + (( float)0.5);
			result = sinFraction;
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
			if (!(passed - delay <= duration) && !looping)
				Pause();
		}
	}
}
