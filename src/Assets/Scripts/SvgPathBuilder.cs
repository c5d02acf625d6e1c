using System;
using System.IO;
using System.Globalization;
using System.Collections.Generic;
using UnityEngine;

// Builds the points of an svg path as the levels text holds it: one command a line
// (M, L, H, V, Z and their relative forms m, l, h, v, z, as Inkscape writes them).
// y is flipped as LevelManager.ParseRect flips the rectangles.
public class SvgPathBuilder
{
	List<Vector2> points = new List<Vector2>();
	Vector2 current;    // current point, in file coordinates
	Vector2 start;      // first point of the current subpath, in file coordinates
	float rotation;     // degrees
	float scale = 1;
	Vector2 offset;

	public virtual void BeginBuilding()
	{
		points = new List<Vector2>();
		current = new Vector2(0, 0);
		start = new Vector2(0, 0);
	}

	// reads the next numLines lines, each one command with its coordinates
	public virtual void ExecuteCommands(StringReader reader, float _rotation, float _scale, Vector2 _offset, int numLines)
	{
		rotation = _rotation;
		scale = _scale;
		offset = _offset;
		for (int n = 0; n < numLines; n++)
		{
			string[] parts = reader.ReadLine().Split(new char[] { ' ', ',', '\t' }, StringSplitOptions.RemoveEmptyEntries);
			if (parts.Length == 0)
				continue;
			string cmd = parts[0];
			bool relative = (cmd == cmd.ToLowerInvariant());
			float[] nums = new float[parts.Length - 1];
			for (int i = 0; i < nums.Length; i++)
				nums[i] = float.Parse(parts[i + 1], CultureInfo.InvariantCulture);

			switch (cmd.ToUpperInvariant())
			{
				case "M":
					// the first pair moves, any further pairs draw lines
					for (int i = 0; i + 1 < nums.Length; i += 2)
					{
						LineTo(relative, nums[i], nums[i + 1]);
						if (i == 0)
							start = current;
					}
					break;
				case "L":
					for (int i = 0; i + 1 < nums.Length; i += 2)
						LineTo(relative, nums[i], nums[i + 1]);
					break;
				case "H":
					foreach (float x in nums)
						LineTo(relative, x, relative ? 0 : current.y);
					break;
				case "V":
					foreach (float y in nums)
						LineTo(relative, relative ? 0 : current.x, y);
					break;
				case "Z":
					current = start;
					AddPoint(current);
					break;
				default:
					Debug.LogError("SvgPathBuilder: unsupported path command " + cmd);
					break;
			}
		}
	}

	public virtual void EndBuilding()
	{
		// the points are complete as the commands leave them
	}

	public virtual List<Vector2> GetPoints()
	{
		return points;
	}

	void LineTo(bool relative, float x, float y)
	{
		if (relative)
			current = new Vector2(current.x + x, current.y + y);
		else
			current = new Vector2(x, y);
		AddPoint(current);
	}

	// file coordinates to level coordinates: y flipped, then p' = rotate(p*scale) + offset
	void AddPoint(Vector2 p)
	{
		float rad = rotation * Mathf.Deg2Rad;
		float x = p.x * scale;
		float y = -p.y * scale;
		points.Add(new Vector2(x * Mathf.Cos(rad) - y * Mathf.Sin(rad) + offset.x, x * Mathf.Sin(rad) + y * Mathf.Cos(rad) + offset.y));
	}
}
