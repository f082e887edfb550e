/*
 * Extension methods that replace or shift one or two parts of a Transform's position or scale.
 * They build a new Vector3 because those properties return copies, so a single component cannot be
 * assigned in place.
 */
using UnityEngine;

public static class TransformExtension
{
	public static void SetLocalPositionY (this Transform t, float y)
	{
		t.localPosition = new Vector3 (t.localPosition.x, y, t.localPosition.z);
	}
	
	public static void SetLocalPositionX (this Transform t, float x)
	{
		t.localPosition = new Vector3 (x, t.localPosition.y, t.localPosition.z);
	}
	
	/// <summary>
	/// The current z is kept.
	/// </summary>
	public static void SetLocalPosition (this Transform t, float x, float y)
	{
		t.localPosition = new Vector3 (x, y, t.localPosition.z);
	}
	
	/// <summary>
	/// Works in world space, unlike the local setters.
	/// </summary>
	public static void SetPosition (this Transform t, float x, float y)
	{
		t.position = new Vector3 (x, y, t.position.z);
	}

	public static void SetLocalScaleY (this Transform t, float y)
	{
		t.localScale = new Vector3 (t.localScale.x, y, t.localScale.z);
	}
	
	public static void SetLocalScaleX (this Transform t, float x)
	{
		t.localScale = new Vector3 (x, t.localScale.y, t.localScale.z);
	}
	
	/// <summary>
	/// Adds to the current value: a y scale of 1 plus 0.5 becomes 1.5.
	/// </summary>
	public static void AddLocalScaleY (this Transform t, float y)
	{
		t.localScale = new Vector3 (t.localScale.x, t.localScale.y + y, t.localScale.z);
	}
	
	public static void AddLocalScaleX (this Transform t, float x)
	{
		t.localScale = new Vector3 (t.localScale.x + x, t.localScale.y, t.localScale.z);
	}

	/// <summary>
	/// Shifts from the current local position instead of replacing it.
	/// </summary>
	public static void MoveLocalPositionY (this Transform t, float y)
	{
		t.localPosition = new Vector3 (t.localPosition.x, t.localPosition.y + y, t.localPosition.z);
	}
	
	public static void MoveLocalPositionX (this Transform t, float x)
	{
		t.localPosition = new Vector3 (t.localPosition.x + x, t.localPosition.y, t.localPosition.z);
	}
}
