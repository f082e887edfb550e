/*
 * Static helpers: a day key, joining sequences with a separator, finding and toggling child
 * objects, speed and difficulty conversions, and some scene queries.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using Zephyr.Utility;

public class BeatUtil
{
	public static string GetCurrentDateKey ()
	{
		// Uses the local clock, so the key changes at local midnight; day 33 of year Y gives
		// "Y/33".
		return System.DateTime.Now.Year + "/" + System.DateTime.Now.DayOfYear;
	}

	/// <summary>
	/// Each element is appended with a trailing separator, and the last separator is dropped, so
	/// {1,2,3} with ',' gives "1,2,3". A null sequence gives an empty string.
	/// </summary>
	public static string ToString<T> (IEnumerable<T> array, char separator)
	{
		if (array == null) {
			return string.Empty;
		}
		StringBuilder sb = new StringBuilder ();
		foreach (T elem in array) {
			sb.Append (elem.ToString ());
			sb.Append (separator);
		}
		if (sb.Length > 0) {
			sb.Remove (sb.Length - 1, 1);
		}
		return sb.ToString ();
	}
	
	/// <summary>
	/// ToArray puts the top item first, so walking the array backwards writes the bottom first:
	/// pushing A and then B gives "A,B".
	/// </summary>
	public static string ToString (Stack<string> stack, char separator)
	{
		
		StringBuilder sb = new StringBuilder ();
		string[] array = stack.ToArray ();
		
		for (int i = array.Length - 1; i >= 0; i--) {
			sb.Append (array [i]);
			sb.Append (separator);
		}
		
		if (sb.Length > 0) {
			sb.Remove (sb.Length - 1, 1);
		}
		return sb.ToString ();
	}
	
	/// <summary>
	/// Returns the first component of type T, on go or its active children, whose object name
	/// matches, or null if none does.
	/// </summary>
	public static T GetComponentByNameInChildren<T> (GameObject go, string name) where T : MonoBehaviour
	{
		T[] behaviours = go.GetComponentsInChildren<T> ();
		foreach (T behaviour in behaviours) {
			if (behaviour.name == name) {
				return behaviour;
			}
		}
		
		return null;
	}
	
	/// <summary>
	/// Affects only direct children.
	/// </summary>
	public static void EnableChildren (GameObject parent, bool enabled)
	{
		int childCount = parent.transform.childCount;
		for (int i = 0; i < childCount; i++) {
			parent.transform.GetChild (i).gameObject.SetActive (enabled);
		}
	}

	/// <summary>
	/// The list includes the parent's own Transform, which is skipped so that only descendants are
	/// destroyed.
	/// </summary>
	public static void RemoveChildren (GameObject parent)
	{
		Transform[] children = parent.GetComponentsInChildren<Transform> ();
		
		foreach (Transform child in children) {
			if (child == parent.transform) {
				continue;
			}
			NGUITools.Destroy (child.gameObject);
		}
	}
	
	
	/// <summary>
	/// Indexes 0 to 3 map to 8, 12, 16 and 20, and anything else maps to 8. InternalSpeedToIndex
	/// reverses this, sending unknown values to 0.
	/// </summary>
	public static int IndexToInternalSpeed (int index)
	{
		int speed;
		switch (index) {
		case 0:
			speed = 8;
			break;
		case 1:
			speed = 12;
			break;
		case 2:
			speed = 16;
			break;
		case 3:
			speed = 20;
			break;
		default:
			speed = 8;
			break;
		}
		
		return speed;
	}

	public static int InternalSpeedToIndex (int speed)
	{
		int index;
		switch (speed) {
		case 8:
			index = 0;
			break;
		case 12:
			index = 1;
			break;
		case 16:
			index = 2;
			break;
		case 20:
			index = 3;
			break;
		default:
			index = 0;
			break;
		}
		
		return index;
	}

	/// <summary>
	/// Uses its own table: 5, 10, 15 and 20 become 1, 2, 4 and 8, and any other value becomes 1.
	/// </summary>
	public static int InternalSpeedToSpeed (int internalSpeed)
	{
		int speed;
		switch (internalSpeed) {
		case 5:
			speed = 1;
			break;
		case 10:
			speed = 2;
			break;
		case 15:
			speed = 4;
			break;
		case 20:
			speed = 8;
			break;
		default:
			speed = 1;
			break;
		}
		
		return speed;
	}

	public static string DifficultyToString (int difficulty)
	{
		string[] difficulties = new string[] {
			"EASY",
			"NORMAL",
			"HARD"
		};
		
		// Values outside 0 to 2 throw IndexOutOfRangeException.
		return difficulties [difficulty];
	}

	/// <summary>
	/// Returns the last AudioSource on the first AudioListener's object, or null if there is no
	/// listener or source.
	/// </summary>
	public static AudioSource GetLastAudioSource ()
	{
		AudioListener listener = Object.FindObjectOfType (typeof(AudioListener)) as AudioListener;
		if (listener == null) {
			return null;
		}
		
		AudioSource[] sources = listener.GetComponents<AudioSource> ();
		if (sources == null || sources.Length == 0) {
			return null;
		}
		return sources [sources.Length - 1];
	}
	
	
	public static string Join<T>(string separator, T[] array)
	{
		string[] _text = System.Array.ConvertAll<T, string>(array, value=> value.ToString());
		return string.Join (separator, _text);
	}
	
	public static Object GetObjectByName (string name, Object[] objects)
	{
		if (objects != null) {
			foreach (Object obj in objects) {
				if (obj.name == name) {
					return obj;
				}
			}
		}
		return null;
	}

	/// <summary>
	/// The count covers every loaded object of objType. At two or more, obj is destroyed and the
	/// method returns true.
	/// </summary>
	public static bool DestroyIfAlreadyExists (GameObject obj, System.Type objType)
	{
		Object[] objects = Object.FindObjectsOfType (objType);
		
		if (objects != null && objects.Length >= 2) {
			Object.Destroy (obj);
			return true;
		}
		
		return false;
	}

	public static bool IsMouseInScreenBounds ()
	{
		Vector2 pos = Input.mousePosition;
		// Both screen edges count as inside.
		if (pos.x >= 0 && pos.x <= Screen.width && pos.y >= 0 && pos.y <= Screen.height) {
			return true;
		}
		return false;
	}
}
