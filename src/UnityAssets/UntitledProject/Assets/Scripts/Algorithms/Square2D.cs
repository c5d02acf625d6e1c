using UnityEngine;

// an axis-aligned square: its center and half its side
[System.Serializable]
public class Square2D
{
    public Vector2 center;
    public float radius;
}
