/// <summary>
/// Silences the object's AudioSource while the application lacks focus and restores the earlier
/// volume when focus returns.
/// </summary>
[System.Serializable]
[UnityEngine.RequireComponent(typeof(UnityEngine.AudioSource))]
public class MuteOnPause : UnityEngine.MonoBehaviour
{
	private float prevVolume;
	/// <summary>
	/// isMuted keeps repeated focus-loss events from overwriting prevVolume with 0.
	/// </summary>
	private bool isMuted;
	public MuteOnPause()
	{
		prevVolume = 1;
	}
	public virtual void Awake()
	{
		// Only a starting value; the volume actually restored is read again at the moment of
		// muting.
		prevVolume = ((UnityEngine.AudioSource)GetComponent(typeof(UnityEngine.AudioSource))).volume;
	}
	public virtual void  Update()
	{
	}
	public virtual void  OnApplicationFocus(bool focus)
	{
		UnityEngine.Debug.Log("OnAppFocus called");
		if (focus && isMuted)
		{
			UnityEngine.Debug.Log("Restoring volume");
			((UnityEngine.AudioSource)GetComponent(typeof(UnityEngine.AudioSource))).volume = prevVolume;
			isMuted = false;
		}
		else
		if (!focus && !isMuted)
		{
			prevVolume = ((UnityEngine.AudioSource)GetComponent(typeof(UnityEngine.AudioSource))).volume;
			((UnityEngine.AudioSource)GetComponent(typeof(UnityEngine.AudioSource))).volume = 0;
			isMuted = true;
			UnityEngine.Debug.Log("Muting from volume = " + prevVolume);
		}
	}
}
