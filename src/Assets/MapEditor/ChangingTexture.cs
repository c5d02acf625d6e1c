/*
 * Recolors this object's renderer material by level time, switching to the first texture tinted
 * red after two seconds and green after four.
 */
using System;
using UnityEngine;

[Serializable]
[RequireComponent(typeof(Renderer))]
public class ChangingTexture : MonoBehaviour
{
	public Texture2D[] textures;
	
	public virtual void SetTexture (int i)
	{
		// An index at or past the end of the array is logged instead of applied.
		if (i < textures.Length)
			GetComponent<Renderer> ().material.mainTexture = textures[i];
		else
			Debug.LogError ("index = " + i + " is out of range, my name = " + gameObject.name);
	}
	
	public virtual void SetColor (Color c)
	{
		GetComponent<Renderer> ().material.color = c;
	}
	
	public virtual void Update ()
	{
		if (!(Time.timeSinceLevelLoad <= 2f))
		{
			Debug.Log ("Changing");
			this.SetTexture (0);
			this.SetColor (Color.red);
		}
		// After four seconds both branches run every frame and green overwrites red, so at 3 s the
		// tint is red and at 5 s it is green.
		if (Time.timeSinceLevelLoad <= 4f)
			return;
		Debug.Log ("Changing");
		this.SetTexture (0);
		this.SetColor (Color.green);
	}
}
