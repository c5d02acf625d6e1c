/*
 * SetLocalAlpha hands its own object to the static SetAlpha, which changes only the alpha of the
 * renderer's and the GUIText's material colors by copying each Color, setting a and writing it
 * back, then repeats depth-first on every child when recursive.
 */
using UnityEngine;

// Sets the alpha of this object's renderer material and GUIText, and of its descendants'.
public class AlphaHierarchy : MonoBehaviour {

	public virtual void SetLocalAlpha(float alpha, bool recursive) {
		SetAlpha(gameObject, alpha, recursive);
	}
	
	static void SetAlpha(GameObject obj, float alpha, bool recursive) {
		Renderer rend = (Renderer)obj.GetComponent(typeof(Renderer));
		if (rend != null) {
			Color col = rend.material.color;
			col.a = alpha;
			rend.material.color = col;
		}
		GUIText text = (GUIText)obj.GetComponent(typeof(GUIText));
		if (text != null) {
			Color col = text.material.color;
			col.a = alpha;
			text.material.color = col;
		}
		if (recursive) {
			foreach (Transform child in obj.transform)
				SetAlpha(child.gameObject, alpha, true);
		}
	}
}
