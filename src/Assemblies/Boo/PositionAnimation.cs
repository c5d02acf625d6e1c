/// <summary>
/// Shakes the object's local position along offset around where it was at Awake. A sine runs
/// numCycles times over the animation and shrinks as frac^decayPow grows. Each Update drives the
/// component's own ParameterAnimation. passive leaves the position untouched while GetCurrentOffset
/// stays readable.
/// </summary>
[System.Serializable]
public class PositionAnimation : UnityEngine.MonoBehaviour
{
	public ParameterAnimation anim;
	public UnityEngine.Vector3 offset;
	public float decayPow;
	public float numCycles;
	public bool doDecay;
	public bool passive;
	private UnityEngine.Vector3 origPosition;
	public PositionAnimation()
	{
		anim = new ParameterAnimation();
		decayPow = 2;
		numCycles = 2;
		doDecay = true;
	}
	public virtual void  Awake()
	{
		origPosition = transform.localPosition;
		anim.Awake();
	}
	public virtual void  Start()
	{
	}
	public virtual void  Play()
	{
		anim.Play();
	}
	public virtual void  Stop()
	{
		anim.Stop();
	}
	public virtual UnityEngine.Vector3 GetCurrentOffset()
	{
		float frac = anim.GetFraction();
		float osc = UnityEngine.Mathf.Sin(6.2831855f * numCycles * frac);
		// For example, frac 0.5 with decayPow 2 gives decay 0.75, and at frac 1 the decay reaches
		// 0.
		float decay = 1    - UnityEngine.Mathf.Pow(frac, decayPow);
		if (!doDecay)
			decay = 1;
		return osc * offset * decay;
	}
	public virtual void  Update()
	{
		anim.Update();
		// Once a non-looping play ends, IsPlaying is false and the position is left where the last
		// playing frame put it.
		if (anim.IsPlaying() && !passive)
			transform.localPosition = origPosition + GetCurrentOffset();
	}
}
