/// <summary>
/// Gives a GUIText a drop shadow by cloning its own game object once in Start. The clone is
/// parented under the original with a small screen offset and its text material is tinted. Every
/// LateUpdate then copies the current text into the clone so the two stay in step.
/// </summary>
[System.Serializable]
public class GUITextShadow : UnityEngine.MonoBehaviour
{
	public UnityEngine.Vector2 offsetPixels;
	public UnityEngine.Color shadowColor;
	private UnityEngine.GameObject shadow;
	public GUITextShadow()
	{
		offsetPixels = new UnityEngine.Vector2(1, -1);
		shadowColor = UnityEngine.Color.black;
	}
	public virtual void  Start()
	{
		if (shadow == null)
		{
			shadow = (UnityEngine.GameObject)UnityEngine.Object.Instantiate(gameObject, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);
			shadow.name = gameObject.name + "-shadow";
			shadow.transform.parent = transform;
			// GUIText positions are in viewport units, so the pixel offset is divided by the
			// screen size. For example, (1,-1) on an 800x600 screen gives (0.00125, -0.00167). The
			// clone also gets a lower local z than the original.
			UnityEngine.Vector3 localPosition = new UnityEngine.Vector3(offsetPixels.x / UnityEngine.Screen.width, offsetPixels.y / UnityEngine.Screen.height, -0.1f);
			shadow.transform.localPosition = localPosition;
			// Instantiate copies this component onto the clone as well. Destroying it there keeps
			// the clone from making a shadow of its own.
			UnityEngine.Object.Destroy(shadow.GetComponent(typeof(GUITextShadow)));
			((UnityEngine.GUIText)shadow.GetComponent(typeof(UnityEngine.GUIText))).material.color = shadowColor;
		}
	}
	public virtual void  LateUpdate()
	{
		// Depends on Start having run first, because shadow is null until then.
		UnityEngine.GUIText text = (UnityEngine.GUIText)shadow.GetComponent(typeof(UnityEngine.GUIText));
		text.text = ((UnityEngine.GUIText)GetComponent(typeof(UnityEngine.GUIText))).text;
	}
}
