/*
 * Returns a copy of the Vector3 with x or y replaced.
 */
using UnityEngine;

public static class VectorExtensions
{
	public static Vector3 SetX(this Vector3 v, float x)
	{
		v.x = x;
		return v;
	}

	public static Vector3 SetY(this Vector3 v, float y)
	{
		v.y = y;
		return v;
	}
}
