/*
 * Transform helpers that rewrite world position (not localPosition), one axis or an offset at a
 * time.
 */
using UnityEngine;

internal static class ExtensionMethods {

	// LOGIC
	public static void SetX(this Transform trans, float x)
	{
		trans.position = new Vector3(x, trans.position.y, trans.position.z);
	}
	/// <summary>
	/// Each offset defaults to zero, so MoveBy(dy: 2) shifts only y.
	/// </summary>
	public static void MoveBy(this Transform trans, float dx = 0f, float dy = 0f, float dz = 0f)
	{
		Vector3 v = trans.position;
		v.x += dx;
		v.y += dy;
		v.z += dz;
		trans.position = v;
	}
	public static void MoveBy(this Transform trans, Vector3 dv)
	{
		Vector3 v = trans.position;
		v.x += dv.x;
		v.y += dv.y;
		v.z += dv.z;
		trans.position = v;
	}
	/// <summary>
	/// A 2D offset leaves z unchanged.
	/// </summary>
	public static void MoveBy(this Transform trans, Vector2 dv)
	{
		Vector3 v = trans.position;
		v.x += dv.x;
		v.y += dv.y;
		trans.position = v;
	}
}
