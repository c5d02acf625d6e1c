using UnityEngine;

// Slides the alpha of this object's renderer material: FadeIn to 1, FadeOut to 0.
public class FadeAnim : MonoBehaviour {
	public float fadeTime = 0.5f; // seconds

	SlidingValue fade = new SlidingValue();

	
	public virtual void Awake() {
		fade.Set(renderer.material.color.a);
	}
	
	// sets the alpha now, stopping any slide
	public virtual void SetFade(float amount) {
		fade.Set(amount);
		fade.SlideTo(amount);
		ApplyFade();
	}
	
	public virtual void FadeIn() {
		fade.SlideTo(1, fadeTime);
	}
	
	public virtual void FadeOut() {
		fade.SlideTo(0, fadeTime);
	}
	
	public virtual void Update() {
		if (fade.GetIsSliding()) {
			fade.Update(Time.deltaTime);
			ApplyFade();
		}
	}
	
	void ApplyFade() {
		Color col = renderer.material.color;
		col.a = fade.Get();
		renderer.material.color = col;
	}
}
