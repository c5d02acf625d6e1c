/*
 * Lets MouseEventManager hit-test an arrow in world space by its renderer bounds, returning empty
 * bounds when the passed object is not a GameObject; enter and exit do nothing.
 */
using UnityEngine;
using System;

public class ArrowListener : MouseEventManager.Listener {
	public GameObject arrow;
	public ArrowListener (System.Object _arrow) {
		arrow = _arrow as GameObject;
	}

	public virtual string GetSpace () { return "world"; }
	public virtual Bounds GetBounds () { return arrow != null ? arrow.GetComponent<Renderer>().bounds : new Bounds(); }
	public virtual void OnMouseEnter () {
	}
	public virtual void OnMouseExit () {
	}
}
