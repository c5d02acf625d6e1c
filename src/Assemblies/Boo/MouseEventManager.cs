/// <summary>
/// Tracks which listener in a list is under the mouse and notifies it on enter and exit. Each
/// Update casts the mouse into the z = 0 plane and tests listeners in list order against their
/// bounds, in world or screen space as each one reports. The first hit becomes the current target.
/// When the target differs from the previous frame's, enter goes to the new one and exit to the
/// old. SetActive(false) sends exit and forgets both targets.
/// </summary>
[System.Serializable]
public class MouseEventManager
{
	public string enterMessage;
	public string exitMessage;
	private int currTargetId;
	private MouseEventManager.Listener currTarget;
	private MouseEventManager.Listener prevTarget;
	private System.Collections.Generic.List<MouseEventManager.Listener> targets;
	public MouseEventManager()
	{
		enterMessage = "OnMouseEnter";
		exitMessage = "OnMouseExit";
		currTargetId = -1;
	}
	public virtual int GetCurrentTargetId()
	{
		return currTargetId;
	}
	public virtual MouseEventManager.Listener GetCurrentTarget()
	{
		return currTarget;
	}
	public virtual void SetTargets(System.Collections.Generic.List<MouseEventManager.Listener> _targets)
	{
		targets = _targets;
	}
	public virtual void Update()
	{
		if (targets == null)
			return;
		if (UnityEngine.Camera.main == null)
			return;
		UnityEngine.Ray mouseRay = UnityEngine.Camera.main.ScreenPointToRay(UnityEngine.Input.mousePosition);
		// Intersects the mouse ray with the plane z = 0. For example, an origin at z = -10 with
		// direction z = 1 gives t = 10.
		float t = -mouseRay.origin.z / mouseRay.direction.z;
		UnityEngine.Vector3 mousePoint = mouseRay.origin + t * mouseRay.direction;
		currTargetId = -1;
		// List order settles overlaps, because the first listener whose bounds contain the point
		// wins; null entries are skipped.
		for (int i = 0; i < targets.Count; i++)
		{
			MouseEventManager.Listener target = targets[i];
			if (target == null)
			{
				continue;
			}
			UnityEngine.Bounds bb = target.GetBounds();
			// Both the world point and the raw mouse pixels take the box's own centre z, so only x
			// and y decide containment.
			UnityEngine.Vector3 mouseVec3 = new UnityEngine.Vector3(mousePoint.x, mousePoint.y, bb.center.z);
			UnityEngine.Vector3 screenMouseVec3 = new UnityEngine.Vector3(UnityEngine.Input.mousePosition.x, UnityEngine.Input.mousePosition.y, bb.center.z);
			if ((target.GetSpace() == "world" && bb.Contains(mouseVec3)) || (target.GetSpace() == "screen" && bb.Contains(screenMouseVec3)))
			{
				currTargetId = i;
				break;
			}
		}
		if (currTargetId >= 0)
			currTarget = targets[currTargetId];
		else
			currTarget = null;
		// Enter on the new target is sent before exit on the old one.
		if (currTarget != prevTarget)
		{
			if (currTarget != null)
				currTarget.OnMouseEnter();
			if (prevTarget != null)
				prevTarget.OnMouseExit();
			prevTarget = currTarget;
		}
	}
	/// <summary>
	/// Passing true does nothing. Passing false sends exit to the current target and clears both
	/// targets, so the next Update that finds a target sends it enter again. currTargetId is left
	/// as it was.
	/// </summary>
	public virtual void SetActive(bool active)
	{
		if (active)
			return;
		if (currTarget != null)
			currTarget.OnMouseExit();
		currTarget = null;
		prevTarget = null;
	}
	public interface Listener
	{
		UnityEngine.Bounds GetBounds();
		string  GetSpace();
		void OnMouseEnter();
		void OnMouseExit();
	}
	[System.Serializable]
	public class RendererListener : MouseEventManager.Listener
	{
		public UnityEngine.Renderer renderer;
		public RendererListener(object _renderer)
		{
			renderer = (UnityEngine.Renderer)_renderer;
		}
		public virtual  string GetSpace()
		{
			return "world";
		}
		public virtual UnityEngine.Bounds GetBounds()
		{
			// A null renderer gives a zero-size box at the origin.
			return renderer == null ? default(UnityEngine.Bounds) : renderer.bounds;
		}
		public virtual void OnMouseEnter()
		{
		}
		public virtual void OnMouseExit()
		{
		}
	}
	[System.Serializable]
	public class GUITextListener : MouseEventManager.Listener
	{
		public UnityEngine.GUIText text;
		public GUITextListener(object _text)
		{
			text = (UnityEngine.GUIText)_text;
		}
		public virtual  string GetSpace()
		{
			return "screen";
		}
		public virtual UnityEngine.Bounds GetBounds()
		{
			// The screen rect is in pixels and given a z span of -1 to 1. The mouse test uses the
			// box's centre z, 0, so depth never rejects a hit.
			UnityEngine.Rect rect = text.GetScreenRect();
			return new UnityEngine.Bounds {min= new UnityEngine.Vector3(rect.xMin, rect.yMin, -1),max= new UnityEngine.Vector3(rect.xMax, rect.yMax, 1)};
		}
		public virtual void OnMouseEnter()
		{
		}
		public virtual void OnMouseExit()
		{
		}
	}
}
