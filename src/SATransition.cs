/*
 * Slides a UI object vertically between a start position and the position it was placed at, using
 * a small state machine run from Update. StartTransitionIn or StartTransitionOut arms Init. Init
 * hides objectsEnabledAtEnd and waits the requested delay, after which Executing lerps the
 * position over duration seconds. When motion begins, eventHandler gets OnTransitionStart with the
 * reverse flag. At the finish the hidden objects are shown again and eventHandler gets
 * OnTransitionEnd.
 */
using UnityEngine;

public class SATransition : MonoBehaviour {

	private enum TransitionState
	{
		None,
		Init,
		Waiting,
		Executing,
		Finished
	}
	
	public enum TransitionType
	{
		None,
		SlideVertical
	}

	private TransitionState _state;
	private bool _reverse;
	private Vector2 _initialPosition;
	private Vector3 _origin;

	private float _startTime;
	private float _waitTime;

	public TransitionType type;

	public float duration = 1.0f;

	public Vector2 initialPosition;

	public GameObject[] objectsEnabledAtEnd;

	public GameObject eventHandler;
	
	public bool autoOffsetOnLongLayout = true;
		
	void Awake()
	{
		// An NGUIExScalableUIRoot must exist in the scene.
		var root = FindObjectOfType(typeof(NGUIExScalableUIRoot)) as NGUIExScalableUIRoot;
		_initialPosition = initialPosition;
		if(root.longLayout && autoOffsetOnLongLayout)
		{
			// On long layout the start y is raised by half the layout height difference; with the
			// defaults, (1136 - 960) / 2 = 88 units (integer division).
			var h =  (root.manualHeightOnLongLayout - root.manualHeightOnStandardLayout)/2;
			_initialPosition = new Vector2(initialPosition.x, initialPosition.y + h);
		}
	}
	
	void Start()
	{
		// Captured in Start, after every Awake has run, so layout adjustments made in Awake are
		// included in the resting position.
		_origin = transform.localPosition;
		if(Camera.main != null)
		{
			ResetTransition ();
		}
	}

	public bool IsInitialPosition
	{
		get
		{
			return (transform.localPosition.x == _initialPosition.x &&
			    transform.localPosition.y == _initialPosition.y);
		}
	}

	/// <summary>
	/// Offset in local units from the start position to the origin.
	/// </summary>
	public Vector3 MoveAmount
	{
		get
		{
			return new Vector3(_origin.x - _initialPosition.x, _origin.y - _initialPosition.y, 0);
		}
	}

	public void ResetTransition (bool showImmidiately = false)
	{
		// showImmidiately snaps to the origin. Otherwise, unless the last transition was outgoing,
		// only y moves to the start height, and origin x and z are kept.
		if(showImmidiately)
		{
			transform.localPosition = _origin;
		}
		else if(!_reverse)
		{
			transform.localPosition = new Vector3(_origin.x, _initialPosition.y, _origin.z);
		}
	}

	public void StartTransitionIn(float wait = 0)
	{
		_waitTime = wait;
		_state = TransitionState.Init;
		_reverse = false;
	}

	public void StartTransitionOut(float wait = 0)
	{
		_waitTime = wait;
		_state = TransitionState.Init;
		_reverse = true;
	}

	void Update ()
	{
		switch(_state)
		{
		case TransitionState.Init:
			Init ();
			break;
		case TransitionState.Waiting:
			// _startTime was set by Init for the delay; it is reused here as the start time of the
			// motion.
			if(Time.time >= _startTime + _waitTime)
			{
				_startTime = Time.time;
				_state = TransitionState.Executing;
				if(eventHandler != null)
				{
					eventHandler.SendMessage("OnTransitionStart", _reverse, SendMessageOptions.DontRequireReceiver);
				}
			}
			break;
		case TransitionState.Executing:
			Move ();
			break;
		}
	}

	void Init ()
	{
		_state = TransitionState.Waiting;
		_startTime = Time.time;
		ResetTransition ();
	
		if(objectsEnabledAtEnd != null)
		{
			foreach(var obj in objectsEnabledAtEnd)
			{
				if(obj != null)
				{
					obj.SetActive (false);
				}
			}
		}
	}

	void Move()
	{
		switch(type)
		{
		case TransitionType.SlideVertical:
			float pos = 0f;
			if(!_reverse)
			{
				// Mathf.Lerp clamps t to 0..1, so after duration seconds pos equals the target
				// exactly and the equality checks below end the motion. With duration 1, pos is
				// halfway at 0.5 seconds.
				pos = Mathf.Lerp(_initialPosition.y, _origin.y, (Time.time - _startTime) / duration);
			}
			else
			{
				pos = Mathf.Lerp(_origin.y, _initialPosition.y, (Time.time - _startTime) / duration);
			}
			transform.localPosition = new Vector3(_origin.x, pos, _origin.z);
			if(!_reverse && transform.localPosition.y == _origin.y)
			{
				_state = TransitionState.Finished;
			}
			if(_reverse && transform.localPosition.y == _initialPosition.y)
			{
				_state = TransitionState.Finished;
			}
			break;
		case TransitionType.None:
			// TransitionType.None jumps straight to the origin and finishes in the first Executing
			// frame.
			transform.localPosition = _origin;
			_state = TransitionState.Finished;
			break;
		}

		if(_state == TransitionState.Finished)
		{
			if(objectsEnabledAtEnd != null)
			{
				foreach(var obj in objectsEnabledAtEnd)
				{
					if(obj != null)
					{
						obj.SetActive (true);
					}
				}
			}
			if(eventHandler != null)
			{
				eventHandler.SendMessage("OnTransitionEnd", _reverse, SendMessageOptions.DontRequireReceiver);
			}
			// Returning to None stops Update from acting until the next StartTransitionIn or
			// StartTransitionOut.
			_state = TransitionState.None;
		}
	}
}
