/*
 * Message panel that is shown by moving it to showPosition and hidden by moving it back to where
 * it started. Every enabled box joins a static stack. The static Show, ShowError, Close and IsShow
 * calls act on the most recently enabled box that is still enabled, so a nested box takes over and
 * the previous one regains control when the nested one is disabled. Showing also closes any
 * loading view and hides the configured objects, which ClosePanel reactivates.
 */
using System.Collections.Generic;
using UnityEngine;

public class NGUIExMessageBox : MonoBehaviour {

	public UILabel messageLabel;
	public GameObject disableOnShow;
	public GameObject[] disablesOnShow;

	public Vector3 showPosition = new Vector3 (0f, 0f, -10f);
	public string defaultColor = "00ffb4";
	public string errorColor = "ff0000";

	private Vector3 _originPosition;

	#region Instance stack

	/// <summary>
	/// The list is ordered by enable time; the setter skips a box already in the list.
	/// </summary>
	private static List<NGUIExMessageBox> instances = new List<NGUIExMessageBox>();
	
	public static NGUIExMessageBox Instance
	{
		get
		{
			var count = instances.Count;
			if(count == 0)
			{
				return null;
			}
			return instances [count - 1];
		}

		private set
		{
			if(!instances.Contains(value))
			{
				instances.Add(value);
			}
		}
	}
	
	protected virtual void OnEnable ()
	{
		Instance = this;
	}

	protected virtual void OnDisable ()
	{
		instances.Remove (this);
	}

	protected virtual void OnDestroy ()
	{
		instances.Remove (this);
	}

	#endregion

	protected virtual void Start ()
	{
		_originPosition = transform.localPosition;
	}

	public static void Show (string message, string color = null)
	{
		if(Instance != null)
		{
			Instance.ShowPanel (message, color);
		}
	}
	
	public static void ShowError (string message)
	{
		if(Instance != null)
		{
			Instance.ShowErrorPanel (message);
		}
	}

	public static void Close ()
	{
		if(Instance != null)
		{
			Instance.ClosePanel ();
		}
	}
	
	public static bool IsShow
	{
		get
		{
			if(Instance != null)
			{
				return Instance.IsPanelShow;
			}
			return false;
		}
	}

	public bool IsPanelShow {
		get {
			// The comparison uses the top box's showPosition, not this box's own.
			return transform.localPosition == Instance.showPosition;
		}
	}

	public virtual void ShowPanel (string message, string color = null)
	{
		// Inactive boxes and empty messages do nothing.
		if(gameObject.activeInHierarchy && !string.IsNullOrEmpty (message))
		{
			NGUIExUILoading.Close(true);
			if(disableOnShow != null)
			{
				disableOnShow.SetActive (false);
			}
			if(disablesOnShow != null)
			{
				foreach(var obj in disablesOnShow)
				{
					obj.SetActive (false);
				}
			}
			if(string.IsNullOrEmpty (color))
			{
				color = defaultColor;
			}

			// An empty or null color falls back to defaultColor, and the result becomes NGUI color
			// markup; for example "Hi" with the default becomes [00ffb4]Hi.
			message = "[" + color + "]" + message;
			if(messageLabel != null)
			{
				if(!string.IsNullOrEmpty(message))
				{
					// Spaces become non-breaking spaces, so wrapping does not break at them, and
					// literal backslash-n pairs become real line breaks.
					messageLabel.text = message.Replace (' ','\u00A0').Replace ("\\n","\n");
				}
				else
				{
					messageLabel.text = string.Empty;
				}
				// The panel only moves when a label is assigned.
				transform.localPosition = showPosition;
			}
		}
	}
	
	public virtual void ShowErrorPanel (string message)
	{
		ShowPanel (message, errorColor);
	}

	protected virtual void ClosePanel ()
	{
		// _originPosition is captured in Start, so closing assumes Start has already run.
		transform.localPosition = _originPosition;
		if(disableOnShow != null)
		{
			disableOnShow.SetActive (true);
		}
		if(disablesOnShow != null)
		{
			foreach(var obj in disablesOnShow)
			{
				obj.SetActive (true);
			}
		}
	}
}
