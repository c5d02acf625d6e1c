/*
 * IconMouseListener adapts a LevelIcon to MouseEventManager. It reports world-space bounds from
 * the renderer of whichever icon is shown and forwards mouse enter and exit to the icon. LevelIcon
 * keeps its beaten and unbeaten icons toggled opposite each other to match the level's beaten
 * flag.
 */
using UnityEngine;

public class IconMouseListener : MouseEventManager.Listener
{
    public LevelIcon icon;

    public IconMouseListener(LevelIcon _icon)
    {
        icon = _icon;
    }

    public virtual string GetSpace()
    {
        return "world";
    }

    public virtual Bounds GetBounds()
    {
        return icon.GetShownIcon().GetComponent<Renderer>().bounds;
    }

    public virtual void OnMouseEnter()
    {
        if (icon != null)
            icon.OnMouseEnter();
    }

    public virtual void OnMouseExit()
    {
        if (icon != null)
            icon.OnMouseExit();
    }
}

public class LevelIcon : MonoBehaviour
{
    public GameObject unbeatIcon;
    public GameObject beatIcon;

    public int levelId = -1;

    void Start()
    {
    }

    void Update()
    {

    }

    public void OnIsBeatenChanged(bool isBeaten)
    {
        beatIcon.SetActive(isBeaten);
        unbeatIcon.SetActive(!isBeaten);
    }

    public void OnNotBeatError()
    {
        unbeatIcon.GetComponent<PositionAnimation>().Play();
    }

    public GameObject GetShownIcon()
    {
        // When unbeatIcon is not active in the hierarchy, beatIcon is returned even if it is
        // inactive too, and GetBounds then uses its renderer.
        return unbeatIcon.activeInHierarchy ? unbeatIcon : beatIcon;
    }

    public virtual void OnMouseEnter()
    {
    }

    public virtual void OnMouseExit()
    {
    }
}
