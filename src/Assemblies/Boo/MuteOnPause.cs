[System.Serializable]
[UnityEngine.RequireComponent(typeof(UnityEngine.AudioSource))]
public class MuteOnPause : UnityEngine.MonoBehaviour
{
	private float prevVolume;
	private bool isMuted;
	public MuteOnPause()
	{
		prevVolume = ( float)1;
	}
	public virtual void Awake()
	{
		prevVolume = ((( UnityEngine.AudioSource)( object)GetComponent(typeof(UnityEngine.AudioSource)))).volume;
	}
	public virtual void  Update()
	{
	}
	public virtual void  OnApplicationFocus(bool focus)
	{
		UnityEngine.Debug.Log(( object)"OnAppFocus called");
		if (focus && isMuted)
		{
			UnityEngine.Debug.Log(( object)"Restoring volume");
			((( UnityEngine.AudioSource)( object)GetComponent(typeof(UnityEngine.AudioSource)))).volume = prevVolume;
			isMuted = false;
		}
		else
		if (!focus && !isMuted)
		{
			prevVolume = ((( UnityEngine.AudioSource)( object)GetComponent(typeof(UnityEngine.AudioSource)))).volume;
			((( UnityEngine.AudioSource)( object)GetComponent(typeof(UnityEngine.AudioSource)))).volume = ( float)0;
			isMuted = true;
			UnityEngine.Debug.Log(( object)Boo.Lang.Runtime.RuntimeServices.op_Addition("Muting from volume = ", ( object)prevVolume));
		}
	}
}
