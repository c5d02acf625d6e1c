using UnityEngine;

// for use with objects (mostly black) that exist in a level during normal mode.
// activate (fadein) when game starts reflect mode, deactivate (fadeout) when game stops reflect mode
public class FadeWithReflectMode : MonoBehaviour {
	public FadeWithReflectMode() {
	}
	/// <summary>
	/// Stays invisible until reflect mode starts.
	/// </summary>
	public virtual void Awake()
	{
		((Renderer)GetComponent(typeof(Renderer))).enabled = false;
	}
	
	/// <summary>
	/// Fade is forced to 0 after enabling the renderer, so FadeIn starts from transparent.
	/// </summary>
	public virtual void OnEnterReflectMode(GameController game)
	{
		// we use a hack where if fade = 0, the object shows up at full opacity. so we need to disable that
		((Renderer)GetComponent(typeof(Renderer))).enabled = true;
		((FadeAnim)GetComponent(typeof(FadeAnim))).SetFade(0);
		((FadeAnim)GetComponent(typeof(FadeAnim))).FadeIn();
	}
	
	/// <summary>
	/// The renderer stays enabled after fading out.
	/// </summary>
	public virtual void OnExitReflectMode(GameController game)
	{
		((FadeAnim)GetComponent(typeof(FadeAnim))).FadeOut();
	}
}
