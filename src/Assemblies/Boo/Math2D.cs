/// <summary>
/// Provides 2D geometry helpers. Bounds2D is an axis-aligned box with inclusive containment, random
/// sampling and wrap-around. Math2D is a set of static line and angle routines that build on one
/// another: Reflect2D uses ClosestPointOn2DLine, and Intersect2DLines uses SlopeIntercept's (slope,
/// intercept) pair. The side tests and CCWAngle rely on PerpCCW's 90-degree counterclockwise
/// rotation.
/// </summary>
[System.Serializable]
public class Bounds2D
{
	public UnityEngine.Vector2 mins;
	public UnityEngine.Vector2 maxs;
	public Bounds2D()
	{
	}
	public virtual void SetTo(System.Collections.Generic.List<UnityEngine.Vector2> pts)
	{
		// Starting at plus and minus infinity lets the first point set both corners. An empty
		// input leaves mins at +inf and maxs at -inf, so Contains is then false for every point.
		mins = new UnityEngine.Vector2(UnityEngine.Mathf.Infinity, UnityEngine.Mathf.Infinity);
		maxs = new UnityEngine.Vector2(UnityEngine.Mathf.NegativeInfinity, UnityEngine.Mathf.NegativeInfinity);
		for (int i = 0; i < pts.Count; i++)
		{
			mins = UnityEngine.Vector2.Min(mins, pts[i]);
			maxs = UnityEngine.Vector2.Max(maxs, pts[i]);
		}
	}
	public virtual void SetTo(UnityEngine.Vector2[] pts)
	{
		mins = new UnityEngine.Vector2(UnityEngine.Mathf.Infinity, UnityEngine.Mathf.Infinity);
		maxs = new UnityEngine.Vector2(UnityEngine.Mathf.NegativeInfinity, UnityEngine.Mathf.NegativeInfinity);
		for (int i = 0; i < pts.Length; i++)
		{
			mins = UnityEngine.Vector2.Min(mins, pts[i]);
			maxs = UnityEngine.Vector2.Max(maxs, pts[i]);
		}
	}
	public virtual UnityEngine.Vector2 GetCenter()
	{
		return 0.5f * (mins + maxs);
	}
	public virtual bool Contains(UnityEngine.Vector2 p)
	{
		// All four edges count as inside.
		bool flag = !(mins.x > p.x);
		if (flag)
		{
			flag = !(mins.y > p.y);
		}
		if (flag)
		{
			flag = !(maxs.x < p.x);
		}
		if (flag)
		{
			flag = !(maxs.y < p.y);
		}
		return flag;
	}
	public virtual UnityEngine.Vector2 RandomPosition()
	{
		return new UnityEngine.Vector2(UnityEngine.Mathf.Lerp(mins.x, maxs.x, UnityEngine.Random.value), UnityEngine.Mathf.Lerp(mins.y, maxs.y, UnityEngine.Random.value));
	}
	/// <summary>
	/// Each axis is handled separately, and a point past one edge jumps to the opposite edge
	/// without keeping the overshoot. For example, with x in [0,10], x = -0.5 becomes 10.
	/// </summary>
	public virtual UnityEngine.Vector2 WrapPosition(UnityEngine.Vector2 p)
	{
		if (!(p.x >= mins.x))
		{
			p.x = maxs.x;
		}
		else
		if (!(p.x <= maxs.x))
		{
			p.x = mins.x;
		}
		if (!(p.y >= mins.y))
		{
			p.y = maxs.y;
		}
		else
		if (!(p.y <= maxs.y))
		{
			p.y = mins.y;
		}
		return p;
	}
}
[System.Serializable]
public class Math2D : UnityEngine.MonoBehaviour
{
	public Math2D()
	{
	}
	/// <summary>
	/// Returns the index of the first closest point, or -1 for an empty array. Ties keep the
	/// earlier index because the comparison is strict.
	/// </summary>
	public static int Nearest(UnityScript.Lang.Array pts, UnityEngine.Vector2 p)
	{
		float closestLength = UnityEngine.Mathf.Infinity;
		int closestIndex = -1;
		for (int i = 0; i < pts.length; i++)
		{
			float length = UnityEngine.Vector2.Distance(( UnityEngine.Vector2)pts[i], p);
			if (!(length >= closestLength))
			{
				closestLength = length;
				closestIndex = i;
			}
		}
		return closestIndex;
	}
	public static UnityEngine.Vector2 PerpCCW(UnityEngine.Vector2 v)
	{
		return new UnityEngine.Vector2(-v.y, v.x);
	}
	public static UnityEngine.Vector3 PerpCCW(UnityEngine.Vector3 v)
	{
		return new UnityEngine.Vector3(-v.y, v.x, v.z);
	}
	public static UnityEngine.Vector2 ClosestPointOn2DLine(UnityEngine.Vector2 p, UnityEngine.Vector2 a, UnityEngine.Vector2 b)
	{
		UnityEngine.Vector2 AtoB = b - a;
		// t is the projection of p-a onto AtoB divided by its squared length. It is not clamped,
		// so the line is treated as infinite. For example, a=(0,0), b=(2,0), p=(3,1) gives t = 6/4
		// = 1.5 and the result (3,0).
		float t = (-AtoB.x * (a.x - p.x) - AtoB.y * (a.y - p.y)) / (AtoB.x * AtoB.x + AtoB.y * AtoB.y);
		return a + t * AtoB;
	}
	public static float CCWAngle(UnityEngine.Vector2 a1, UnityEngine.Vector2 a2, UnityEngine.Vector2 b1, UnityEngine.Vector2 b2)
	{
		UnityEngine.Vector2 anorm = (a2 - a1).normalized;
		UnityEngine.Vector2 bnorm = (b2 - b1).normalized;
		return CCWAngle(anorm, bnorm);
	}
	/// <summary>
	/// Inputs must be unit length. Returns the angle from a to b in [0, 2π), mirroring acos's [0,
	/// π] result to 2π minus it when b lies clockwise of a. For example, a=(1,0), b=(0,-1) gives 2π
	/// - π/2 = 3π/2. The clamp keeps rounding from pushing the dot product outside Acos's domain.
	/// </summary>
	public static float CCWAngle(UnityEngine.Vector2 anorm, UnityEngine.Vector2 bnorm)
	{
		float angle = UnityEngine.Mathf.Acos(UnityEngine.Mathf.Clamp(UnityEngine.Vector2.Dot(anorm, bnorm), -1, 1));
		UnityEngine.Vector2 anormPerp = PerpCCW(anorm);
		float result;
		if (!(UnityEngine.Vector2.Dot(anormPerp, bnorm) >= 0))
		{
			result = 6.2831855f - angle;
		}
		else
			result = angle;
		return result;
	}
	public static UnityEngine.Vector2 Reflect2D(UnityEngine.Vector2 p, UnityEngine.Vector2 a, UnityEngine.Vector2 b)
	{
		UnityEngine.Vector2 pClosest = ClosestPointOn2DLine(p, a, b);
		UnityEngine.Vector2 pRefStart = p - pClosest;
		// Mirrors p through its foot on the line by subtracting (p - pClosest) from pClosest.
		UnityEngine.Vector2 reflect = pClosest - pRefStart;
		return reflect;
	}
	public static UnityEngine.Vector2 Intersect2DLines(UnityEngine.Vector2 s0, UnityEngine.Vector2 e0, UnityEngine.Vector2 s1, UnityEngine.Vector2 e1)
	{
		UnityEngine.Vector2 line0 = SlopeIntercept(s0, e0);
		UnityEngine.Vector2 line1 = SlopeIntercept(s1, e1);
		float m0 = line0.x;
		float b0 = line0.y;
		float m1 = line1.x;
		float b1 = line1.y;
		// A vertical line is marked by an infinite slope. This assert fails only when both lines
		// are vertical, and the next one only when both are horizontal.
		bool p = !(m0 == UnityEngine.Mathf.Infinity);
		if (!p)
		{
			p = !(m1 == UnityEngine.Mathf.Infinity);
		}
		Utils.Assert(p, "Both lines are vertical! They never intersect!");
		bool r = !(m0 == 0);
		if (!r)
		{
			r = !(m1 == 0);
		}
		Utils.Assert(r, "Both lines are horizontal! They never intersect!");
		UnityEngine.Vector2 intersect;
		// With one vertical line, x is that line's x and y comes from the other line's equation.
		// For example, x = 2 against y = 3x + 1 gives (2, 7).
		if (m0 == UnityEngine.Mathf.Infinity)
			intersect = new UnityEngine.Vector2(s0.x, m1*s0.x + b1);
		else
			if (m1 == UnityEngine.Mathf.Infinity)
				intersect = new UnityEngine.Vector2(s1.x, m0*s1.x + b0);
			else
			{
				// Solves m0*x + b0 = m1*x + b1. For example, y = x and y = -x + 4 meet at (2, 2).
				float intersectX = (b1 - b0) / (m0 - m1);
				float intersectY = m0*intersectX + b0;
				intersect = new UnityEngine.Vector2(intersectX, intersectY);
			}
		return intersect;
	}
	public static UnityEngine.Vector2 SlopeIntercept(UnityEngine.Vector2 s, UnityEngine.Vector2 e)
	{
		float dx = e.x - s.x;
		float dy = e.y - s.y;
		UnityEngine.Vector2 result;
		// Runs shorter than 1e-6 in x count as vertical and return infinity for both the slope and
		// the intercept.
		if (!(UnityEngine.Mathf.Abs(dx) >= 1E-06f))
			result = new UnityEngine.Vector2(UnityEngine.Mathf.Infinity, UnityEngine.Mathf.Infinity);
		else
		{
			float m = dy / dx;
			float b = s.y - m*s.x;
			result = new UnityEngine.Vector2(m, b);
		}
		return result;
	}
	public static float EvalLineAtX(UnityEngine.Vector2 s, UnityEngine.Vector2 e, float x)
	{
		UnityEngine.Vector2 se = e - s;
		// Interpolates along the segment by x, extrapolating outside it. A vertical segment makes
		// se.x zero.
		float t = (x - s.x) / se.x;
		return s.y + t*se.y;
	}
	public static bool IsRightOfLine(UnityEngine.Vector2 pt, UnityEngine.Vector2 a, UnityEngine.Vector2 b)
	{
		UnityEngine.Vector2 ba = b - a;
		// Right means clockwise of the direction from a to b, and points on the line are neither
		// right nor left. For example, a=(0,0), b=(1,0), pt=(0,-1) is on the right.
		UnityEngine.Vector2 baRight = -1 * PerpCCW(ba);
		UnityEngine.Vector2 paDir = pt - a;
		return UnityEngine.Vector2.Dot(paDir, baRight) > 0;
	}
	public static bool IsLeftOfLine(UnityEngine.Vector2 pt, UnityEngine.Vector2 a, UnityEngine.Vector2 b)
	{
		UnityEngine.Vector2 ba = b - a;
		UnityEngine.Vector2 baLeft = PerpCCW(ba);
		UnityEngine.Vector2 paDir = pt - a;
		return UnityEngine.Vector2.Dot(paDir, baLeft) > 0;
	}
}
