/*
 * Gives one list of pointer contacts on every platform. On Android and iPhone it copies each
 * device touch; elsewhere it reports a held left mouse button as a single entry.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using UnityEngine;

public static class CrossTouch {
	static bool isSmartPhone;
	public class TouchClick
	{
		public Vector2	deltaPosition	{ get; set; }
		public float	deltaTime		{ get; set; }
		public int		fingerId		{ get; set; }
		public TouchPhase phase			{ get; set; }
		public Vector2	position		{ get; set; }
		public int		tapCount		{ get; set; }
		public TouchClick() { }
		public TouchClick(Touch touch)
		{
			deltaPosition	= touch.deltaPosition;
			deltaTime		= touch.deltaTime;
			fingerId		= touch.fingerId;
			phase			= touch.phase;
			position		= touch.position;
			tapCount		= touch.tapCount;
		}
	}
		

	static List<TouchClick> touchClickList;

	/// <summary>
	/// The platform is checked only once, when the class is first used.
	/// </summary>
	static CrossTouch() {
		if (Application.platform != RuntimePlatform.Android &&
		    Application.platform != RuntimePlatform.IPhonePlayer) {
			isSmartPhone = false;
		} else {
			isSmartPhone = true;
		}

		touchClickList = new List<TouchClick>();
	}

	/// <summary>
	/// Cross-touch process.
	/// </summary>
	public static ReadOnlyCollection<TouchClick> GetTouchClickInfo()
    {
		// One shared list is cleared and refilled on each call. The read-only wrapper returned
		// here is a view of that list, not a copy, so an earlier result changes when the method is
		// called again.
		touchClickList.Clear();
		if (isSmartPhone) {
			for(int i = 0; i < Input.touchCount; ++i) {
				var touch = Input.GetTouch(i);
				var touchClick = new TouchClick(touch);
				touchClickList.Add(touchClick);
				Debug.Log(touchClick.position.ToString());
			}
		} else {
			if (Input.GetMouseButton(0)) {
				// Only position is set on the mouse path. fingerId stays 0 and phase stays at its
				// default value, TouchPhase.Began.
				var touchClick = new TouchClick();
				touchClick.position = Input.mousePosition;
				touchClickList.Add(touchClick);
			}
		}
		return touchClickList.AsReadOnly();
	}
}
