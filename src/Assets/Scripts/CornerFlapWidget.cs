/*
 * Hover listener on the flap's renderer: the onHover object is shown while the pointer is over it,
 * and SetActive toggles the flap while always hiding onHover.
 */
using UnityEngine;

public class CornerFlapWidget : MouseEventManager.RendererListener {
	public GameObject onHover;
	public GameObject flap;
	
	public CornerFlapWidget(GameObject _flap, GameObject _onHover) : base(_flap.renderer)
	{
		flap = _flap;
		onHover = _onHover;
	}
	
	override public void OnMouseEnter()
	{
		onHover.SetActive(true);
	}
	override public void OnMouseExit()
	{
		onHover.SetActive(false);
	}	
	
	public virtual void SetActive(bool active)
	{
		flap.SetActive(active);	// any reason to be less eager? no? whatever
		onHover.SetActive(false);
	}
}
