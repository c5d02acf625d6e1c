using UnityEngine;

/// <summary>
/// Holds only a subtitle string; it has no behaviour of its own.
/// </summary>
public class Gift : MonoBehaviour {
	public string subtitle;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
