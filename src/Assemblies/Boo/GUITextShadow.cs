[System.Serializable]
public class GUITextShadow : UnityEngine.MonoBehaviour
{
	public UnityEngine.Vector2 offsetPixels;
	public UnityEngine.Color shadowColor;
	private UnityEngine.GameObject shadow;
	public GUITextShadow()
	{
		offsetPixels = new UnityEngine.Vector2(( float)1, ( float)(-1));
		shadowColor = UnityEngine.Color.black;
	}
	public virtual void  Start()
	{
		if ((( UnityEngine.Object)shadow) == ( null))
		{
			shadow = ( UnityEngine.GameObject)( object)UnityEngine.Object.Instantiate(( UnityEngine.Object)gameObject, UnityEngine.Vector3.zero, UnityEngine.Quaternion.identity);
			((( UnityEngine.Object)shadow)).name = Boo.Lang.Runtime.RuntimeServices.op_Addition(((( UnityEngine.Object)gameObject)).name, "-shadow");
			shadow.transform.parent = transform;
			UnityEngine.Vector3 localPosition = new UnityEngine.Vector3(offsetPixels.x / UnityEngine.Screen.width, offsetPixels.y / UnityEngine.Screen.height, -0.1f);
			shadow.transform.localPosition = localPosition;
			UnityEngine.Object.Destroy(( UnityEngine.Object)(( GUITextShadow)( object)shadow.GetComponent(typeof(GUITextShadow))));
			((( UnityEngine.GUIText)( object)shadow.GetComponent(typeof(UnityEngine.GUIText)))).material.color = shadowColor;
		}
	}
	public virtual void  LateUpdate()
	{
		UnityEngine.GUIText text = ( UnityEngine.GUIText)( object)shadow.GetComponent(typeof(UnityEngine.GUIText));
		text.text = ((( UnityEngine.GUIText)( object)GetComponent(typeof(UnityEngine.GUIText)))).text;
	}
}
