using UnityEngine;

// The curtain over the screen: Close fades it in, then triggers "OnCurtainsClosed"
// once through the Connectable on this object; Open fades it out.
[RequireComponent (typeof(Connectable))]
public class FadeCurtains : MonoBehaviour {
	public static FadeCurtains main;

	public float fadeTime = 0.5f; // seconds

	SlidingValue alpha = new SlidingValue();
	string state = "open";

	
	public virtual void Awake() {
		main = this;
		alpha.Set(renderer.material.color.a);
	}
	
	public virtual void Open() {
		state = "opening";
		alpha.SlideTo(0, fadeTime);
	}
	
	public virtual void Close() {
		state = "closing";
		alpha.SlideTo(1, fadeTime);
	}
	
	public virtual void Update() {
		alpha.Update(Time.deltaTime);
		Color col = renderer.material.color;
		col.a = alpha.Get();
		renderer.material.color = col;

		if (state == "closing" && !alpha.GetIsSliding()) {
			state = "closed";
			((Connectable)GetComponent(typeof(Connectable))).TriggerEvent("OnCurtainsClosed");
		} else if (state == "opening" && !alpha.GetIsSliding()) {
			state = "open";
		}
	}
}
