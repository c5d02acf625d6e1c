using UnityEngine;


/// <summary>
/// Pulses the scale, or the font size of a GUIText, from its value at Play up to the peak and back
/// over duration seconds.
/// </summary>
public class Pulser : MonoBehaviour {
	public float duration;
	public Vector3 scales;
	public int fontSizeMax;
	public bool looping;
	public bool playOnAwake;

	private float startTime;
	private Vector3 startScale;
	private float startFontSize;
	private string state;

	public Pulser () {
		duration = 1.0f; // how long in seconds the pulse will last
		scales = new Vector3(2,2,2); // how big the GameObject will be at the largest part of the pulse
		fontSizeMax = 30; // max fontsize if gameObject is GUIText
	}

	public virtual void Start () {
	}

	public virtual void Awake () {
		state = "stopped";
		
		// Play the animation as soon as it is instantiated
		if (playOnAwake) Play();
	}

	/// <summary>
	/// Start scale and font size are captured here so Stop can restore them and Update can scale
	/// from them.
	/// </summary>
	public virtual void Play () {
		startScale = transform.localScale;
		startTime = Time.time;
		state = "playing";
		
		// if is a GUIText
		if (GetComponent("GUIText")) startFontSize = (GetComponent("GUIText") as GUIText).fontSize;
	}

	public virtual void Stop () {
		transform.localScale = startScale;
		if (GetComponent("GUIText")) (GetComponent("GUIText") as GUIText).fontSize = (int)startFontSize;
		state = "stopped";
	}

	public virtual void Update () {
		// mag = sin(pi*t) rises from 0 to 1 at t = 0.5 and back to 0, so with scales (2,2,2) the
		// midpoint is double startScale.
		if (state == "playing") {
			// interpolation value between 0 and 1
			float t = (Time.time - startTime) / duration;
			
			// stop at end (if looping it will loop)
			if (t > 1) {
				// Looping keeps the phase without resetting startTime, so t = 1.25 continues at
				// 0.25.
				if (looping) t %= 1;
				else { Stop (); return; }
			}
			
			// magnification amount
			float mag = Mathf.Sin(Mathf.PI * t);
			
			// if is a GUIText
			if (GetComponent("GUIText")) (GetComponent("GUIText") as GUIText).fontSize = (int)((1 - mag) * startFontSize + mag * fontSizeMax);
			// else if is another GameObject
			else transform.localScale = Vector3.Scale(startScale, Vector3.Lerp(new Vector3(1, 1, 1), scales, mag));
		}
	}
}
