/*
 * Moves the camera it sits on one item width at a time along x. Drags arrive through Drag and
 * Press. Once the summed drag passes dragThreashold, MoveRight or MoveLeft sets a destination that
 * Update lerps toward, and faster drags shorten the duration. With scrollOnDrag the camera also
 * follows the finger between steps, keeping the offset in _scrollAmount until the next step
 * absorbs it or SpringReturn undoes it. Edges and items are found by raycasting along +z from
 * points offset along x. The item under the camera gets selectEvent and the others get
 * unselectEvent.
 */
using UnityEngine;

[AddComponentMenu("NGUI/NGUI Extension/UIStepScroll")]
public class NGUIExUIStepScroll : MonoBehaviour {

	public float itemWidth;
	public float duration = 0.2f;
	public bool moveLeftNow;
	public bool moveRightNow;
	/// <summary>
	/// Lowest value the drag speed can scale the duration to.
	/// </summary>
	public float durationAccelRate = 0.1f;
	public float dragThreashold;
	/// <summary>
	/// When true, steps are decided on release; otherwise during the drag.
	/// </summary>
	public bool moveOnPress;
	public bool scrollOnDrag;
	public UIRoot rootForBounds;
	public GameObject scrollItemParent;
	public string selectEvent = "OnSelectItem";
	public string unselectEvent = "OnUnselectItem";
	public NGUIExExclusiveIndicatorController indicator;
	public AudioClip soundEffect;
	
	/// <summary>
	/// Scales finger movement past an edge, and the duration of a spring return.
	/// </summary>
	private float dampingFactor = 0.4f;  
	
	private Camera _camera;
	private Vector3 _movingDirection;
	private Vector3 _destination;
	private Vector3 _startLocalPosition;
	private Vector3 _startPosition;
	private float _startTime;
	/// <summary>
	/// Multiplies duration; 1 is normal speed and smaller values are faster.
	/// </summary>
	private float _accelaration = 1f;
	private float _totalDragAmount;
	private bool _dragging;
	private int _currentPage;
	private float _elapsedTime;
	/// <summary>
	/// Local x the finger has scrolled since the last step; the camera moved by its negative.
	/// </summary>
	private Vector3 _scrollAmount;
	
	void Awake()
	{		 
		_camera = GetComponent<Camera>();
		
		if (soundEffect != null)
		{
			// Adds an AudioSource so the clip can play on each step.
			if (audio == null)
			{
				gameObject.AddComponent<AudioSource>();
			}

			audio.playOnAwake = false;
			audio.loop = false;
			audio.clip = soundEffect;
		}
	}
	
	public void Initialize()
	{
		NotifySelect();
	}
	
	void Update () {
		if (moveLeftNow)
		{
			moveLeftNow = false;
			
			MoveRight();
		}
		
		if (moveRightNow)
		{
			moveRightNow = false;
			
			MoveLeft();
		}
		
		if (_movingDirection != Vector3.zero)
		{
			// Lerp clamps t at 1, so the move takes duration * _accelaration seconds: 0.2 and 0.5
			// give 0.1 s.
			float evalPositionX = Mathf.Lerp(_startLocalPosition.x, _destination.x, (Time.time - _startTime) / (this.duration * _accelaration));
			transform.SetLocalPositionX(evalPositionX);

			// Reaching or passing the destination snaps to it and resets the speed. Selection is
			// sent only when not dragging, since Press sends it on release.
			if (_movingDirection == Vector3.right)
			{
				if (transform.localPosition.x >= _destination.x)
				{
					_movingDirection = Vector3.zero;
					_accelaration = 1f;
					
					transform.transform.localPosition = _destination;
					
					if (!_dragging)
					{
						NotifySelect();
					}
				}
			}
			else if (_movingDirection == Vector3.left)
			{
				if (transform.localPosition.x <= _destination.x)
				{
					_movingDirection = Vector3.zero;
					_accelaration = 1f;
					
					transform.transform.localPosition = _destination;

					if (!_dragging)
					{
						NotifySelect();
					}
				}
			}
		}
	}
	
	public bool MoveRight (int count = 1) 
	{
		// At an edge no step is taken; any free-scroll offset springs back instead.
		if (IsRightEdge)
		{
			// spring return
			SpringReturn();
		}
		else
		{
			// While a move runs, new requests are ignored and return false.
			if (_movingDirection == Vector3.zero)
			{
				_movingDirection = Vector3.right;
				_startLocalPosition = transform.localPosition;
				_startPosition = transform.position;
				// Adding _scrollAmount measures the step from the position before free scrolling:
				// after the camera scrolled 30 units back, a 540 step travels 570.
				_destination = _startLocalPosition + (Vector3.right * itemWidth * count) + _scrollAmount;
				_startTime = Time.time;
				_scrollAmount = Vector2.zero;
				
				NotifyUnselect();
				
				if (indicator != null)
				{
					// The page is advanced by count before it is sent.
					indicator.SetIndicators(_currentPage += count);
				}
				
				return true;
			}
		}
		
		return false;
	}
	
	public bool MoveLeft (int count = 1) 
	{	
		if (IsLeftEdge)
		{
			// spring return
			SpringReturn();
		}
		else
		{
			if (_movingDirection == Vector3.zero)
			{
				_movingDirection = Vector3.left;
				_startLocalPosition = transform.localPosition;
				_startPosition = transform.position;
				_destination = _startLocalPosition + (Vector3.left * itemWidth * count) + _scrollAmount;
				_startTime = Time.time;
				_scrollAmount = Vector2.zero;
				
				NotifyUnselect();
				
				if (indicator != null)
				{
					indicator.SetIndicators(_currentPage -= count);
				}
				
				return true;
			}
		}
		
		return false;
	}
	
	public void MoveTo(string title)
	{	
		// right
		GameObject go = null;
		int i = 0;
		// Probes item positions outward to the right, one width apart, until a raycast misses,
		// stepping to any whose label matches; the left side is probed the same way.
		do
		{
			go = FindItem(Vector3.right, i += 1);
			if (go != null)
			{
				UILabel label = go.GetComponentInChildren<UILabel>();
				if (label != null && label.text == title)
				{
					MoveRight(i);
				}
			}
		}
		while (go != null);
		
		// left
		i = 0;
		do
		{
			go = FindItem(Vector3.left, i += 1);
			if (go != null)
			{
				UILabel label = go.GetComponentInChildren<UILabel>();
				if (label != null && label.text == title)
				{
					MoveLeft(i);
				}
			}
		}
		while (go != null);
	}
	
	GameObject FindItem(Vector3 direction, int count)
	{
		// Local offsets are scaled by the UIRoot's x scale into world units; the ray runs along +z
		// for 10 units.
		Vector3 offset = ((direction * itemWidth * count) + _scrollAmount) * rootForBounds.transform.localScale.x;
		Vector3 raycastPoint = (new Vector3(transform.position.x, transform.position.y, transform.position.z)) + offset;
		
		RaycastHit hit;
		
		if (Physics.Raycast(raycastPoint, Vector3.forward, out hit, 10f))
		{
			return hit.transform.gameObject;
		}
		
		return null;
	}
	
	void SpringReturn()
	{
		if (_movingDirection == Vector3.zero)
		{
			// Moves back by _scrollAmount to the pre-scroll position, in the direction of its
			// sign, with duration scaled by dampingFactor.
			Vector3 direction = Vector3.right;
			if (_scrollAmount.x < 0)
			{
				direction = Vector3.left;
			}
			_movingDirection = direction;
			_startLocalPosition = transform.localPosition;
			_startPosition = transform.position;
			_destination = _startLocalPosition + _scrollAmount; 
			_scrollAmount = Vector2.zero;
			_accelaration = dampingFactor;
			_startTime = Time.time;
		}
	}
	
	bool IsLeftEdge
	{
		get
		{
			return IsEdge(Vector3.left);
		}
	}
	
	bool IsRightEdge
	{
		get
		{
			return IsEdge(Vector3.right);
		}
	}
	
	bool IsEdge(Vector3 direction)
	{
		// An edge is where no collider lies one item width away, counting the scroll offset.
		Vector3 offset = ((direction * itemWidth) + _scrollAmount) * rootForBounds.transform.localScale.x;
		Vector3 raycastPoint = (new Vector3(transform.position.x, transform.position.y, transform.position.z)) + offset;
		
		RaycastHit hit;
		
		if (Physics.Raycast(raycastPoint, Vector3.forward, out hit, 10f))
		{
			return false;
		}

		return true;
	}
	
	void NotifySelect()
	{
		RaycastHit hit;
		
		if (Physics.Raycast(transform.position, Vector3.forward, out hit, 10f))
		{
			hit.transform.gameObject.SendMessage(selectEvent, gameObject, SendMessageOptions.DontRequireReceiver);
			
			// The selected item is excluded from unselect.
			NotifyUnselect(hit.transform.gameObject);
		}
	}
	
	void NotifyUnselect(GameObject ignoreObject = null)
	{
		if (scrollItemParent != null)
		{
			NGUIExUIStepScrollItem[] items = scrollItemParent.GetComponentsInChildren<NGUIExUIStepScrollItem>();
			if (items != null)
			{
				foreach (NGUIExUIStepScrollItem item in items)
				{
					if (item.gameObject != ignoreObject)
					{
						item.gameObject.SendMessage(unselectEvent, SendMessageOptions.DontRequireReceiver);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Press started / ended
	/// </summary>
	public void Press(bool isPressed)
	{
		// On release with moveOnPress the drag decides the step now, springing back if none
		// happens; counters reset and selection is refreshed.
		if (!isPressed)
		{
			if (moveOnPress)
			{
				if (ProcessDragMove() == false)
				{
					// spring return
					SpringReturn();
				}
			}
			
			_totalDragAmount = _elapsedTime = 0;
			_dragging = false;
			NotifySelect();
		}
	}

	/// <summary>
	/// Drag
	/// </summary>
	public void Drag(Vector2 delta)
	{		 
		// Totals build up across drag events until a step fires or the press ends.
		_totalDragAmount += delta.x;
		_elapsedTime += Time.deltaTime;

		bool isMoved = false;
		if (!moveOnPress)
		{
			isMoved = ProcessDragMove();
			
			if (audio != null && isMoved)
			{
				audio.Play();
			}
		}
		
		// Free scrolling only when this event didn't start a step.
		if (!isMoved && scrollOnDrag)
		{
			ProcessDragScroll(delta);
		}
		
		_dragging = true;
	}
	
	void ProcessDragScroll(Vector2 delta)
	{
		if (_movingDirection == Vector3.zero)
		{
			float damp = GetDamp(delta);
			// Past an edge the finger's movement is scaled down: 10 becomes 4 at 0.4.
			float evalPositionX = delta.x * damp;
			_scrollAmount += new Vector3(evalPositionX, 0);
			transform.MoveLocalPositionX(-evalPositionX);
		}
	}
	
	float GetDamp(Vector2 delta)
	{
		if (delta.x > 0)
		{
			if (IsLeftEdge)
			{
				return dampingFactor;
			}
		}
		else
		{
			if (IsRightEdge)
			{
				return dampingFactor;
			}
		}
		
		return 1f;
	} 
	
	bool ProcessDragMove ()
	{
		// A leftward drag (negative total) steps right; a rightward drag steps left.
		if (_totalDragAmount < 0)
		{
			if (Mathf.Abs(_totalDragAmount) > dragThreashold)
			{
				CalcDragAccelaration();
				
				_totalDragAmount = _elapsedTime = 0;
				return MoveRight();
			}
		}
		else if (_totalDragAmount > 0)
		{		
			if (Mathf.Abs(_totalDragAmount) > dragThreashold)
			{
				CalcDragAccelaration();
				
				_totalDragAmount = _elapsedTime = 0;
				return MoveLeft();
			}
		}
		
		return false;
	}
	
	void CalcDragAccelaration()
	{
		// Speed is units per second over 1000, taken from 1: 300 units in 0.5 s gives 0.4, so a
		// 0.2 s step takes 0.08 s.
		_accelaration = 1f - Mathf.Abs(_totalDragAmount) / _elapsedTime / 1000f;
		_accelaration = _accelaration < durationAccelRate ? durationAccelRate : _accelaration;
	}
	
	public void Scroll(float delta)
	{
	}
}
