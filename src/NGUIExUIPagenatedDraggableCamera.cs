/*
 * Snaps a draggable camera to fixed-width pages along x. Drag records the last horizontal drag
 * direction before passing the delta on. On release, Press compares the camera's offset from its
 * starting position with the threshold borders, then pushes momentum toward the next page, the
 * previous page, or back to the current one. Each Update runs the base momentum step, clamps
 * momentum and position to the current page bounds in ApplyWall, and recomputes the page number in
 * SetPage. _currentPage is 1-based and every bound check reads it.
 */
using UnityEngine;

/// <summary>
/// Press down and drag the background (or any other object with a collider and no rigidbody) to move the camera.
/// </summary>
[AddComponentMenu("NGUI/NGUI Extension/Pagenated Draggable Camera")]
public class NGUIExUIPagenatedDraggableCamera : UIDraggableCamera 
{	
	public NGUIExExclusiveIndicatorController indicator;
	/// <summary>
	/// Page width in local units; page momentum is widthPerPage/10 with integer division, so 540
	/// gives 54.
	/// </summary>
	public int widthPerPage = 540;
	/// <summary>
	/// Fraction of a page the drag must cover past a page border before release changes page; 0.25
	/// of 540 is 135 units.
	/// </summary>
	public float moveNextPageThreashold = 0.25f;
	
	private int _currentPage = 1;
	private int _beforePage = 1;
	private enum MoveDirection
	{
		None,
		Left,
		Right
	}
	/// <summary>
	/// Last nonzero drag direction (Left means delta.x &lt; 0); cleared on press and swapped by
	/// moveCurrentPage.
	/// </summary>
	private MoveDirection _direction;
	private Vector3 _initialPosition = new Vector2();
	
	void Start()
	{
		base.Start();
		
		_initialPosition = transform.localPosition;
	}
	
	public void Drag (Vector2 delta) 
	{
		// A zero delta.x keeps the previous direction, so a finger held still doesn't clear it.
		if (delta.x < 0)
		{
			_direction = MoveDirection.Left;
		}
		else if (delta.x > 0)
		{
			_direction = MoveDirection.Right;
		}
		Debug.Log(_direction);
		
		base.Drag(delta);
	}
	
	public void Press (bool isPressed)
	{
		base.Press(isPressed);
		
		if (!isPressed)
		{
			// The next-page test runs first, so it wins if both are true; otherwise momentum turns
			// back toward the current page and walls apply at once.
			if (canMoveNextPage())
			{
				moveNextPage();
			}
			else if (canMovePrevPage())
			{
				movePrevPage();
			}
			else
			{
				moveCurrentPage();
				ApplyWall();
			}
		}
		else
		{
			_direction = MoveDirection.None;
		}
	}
	
	void Update() 
	{
		base.Update();

		ApplyWall();
		
		SetPage();
	}
	
	void SetPage()
	{
		// The x offset in page widths, passed through SAMath.Round and truncated by the int cast,
		// plus one; offset 0 is page 1 and offset 540 is page 2.
		_currentPage = (int)SAMath.Round((transform.localPosition.x - _initialPosition.x) / widthPerPage, 2) + 1;
		
		if (_currentPage != _beforePage)
		{
			// indicator
			if (indicator != null)
			{
				// Indicator indices are zero-based.
				indicator.SetIndicators(_currentPage - 1);
			}
			
			_beforePage = _currentPage;
		}
	}
	
	/// <summary>
	/// next page
	/// </summary>
	bool canMoveNextPage()
	{
		if (_direction == MoveDirection.Left)
		{
			// For page 1, width 540 and threshold 0.25 the border is 540 - 405 = 135 past the
			// start.
			float border = _initialPosition.x + widthPerPage * _currentPage - widthPerPage * (1f - moveNextPageThreashold);
			if (transform.localPosition.x > border)
			{
				return true;
			}
		}
		
		return false;
	}
	
	/// <summary>
	/// prev page
	/// </summary>
	bool canMovePrevPage()
	{
		if (_direction == MoveDirection.Right)
		{
			// For page 1 with the same numbers the border is 540 - 135 = 405 past the start.
			float border = _initialPosition.x + widthPerPage * _currentPage - widthPerPage * moveNextPageThreashold;
			if (transform.localPosition.x < border)
			{
				return true;
			}
		}
		return false;
	}
	
	int getPageShouldBe()
	{
		float x = transform.localPosition.x - _initialPosition.x;
		float diff = x - (_currentPage * widthPerPage);
		if (diff > widthPerPage * moveNextPageThreashold)
		{
			return _currentPage + 1;
		}
		else
		{
			return _currentPage;
		}
	}
	
	void moveNextPage()
	{
		mMomentum = new Vector2(widthPerPage/10, 0f);
	}
	
	void movePrevPage()
	{
		mMomentum = new Vector2(-widthPerPage/10, 0f);	
	}
	
	void moveCurrentPage()
	{
		if (_direction == MoveDirection.Left)
		{
			_direction = MoveDirection.Right;
			mMomentum = new Vector2(-widthPerPage/10, 0f);	
		}
		else if (_direction == MoveDirection.Right)
		{
			_direction = MoveDirection.Left;
			mMomentum = new Vector2(widthPerPage/10, 0f);	
		}
	}
	
	void ApplyWall()
	{
		// When the next step would cross the edge, momentum becomes a fifth of the remaining gap,
		// so it eases in: at 500 with momentum 54 and edge 540 it drops to 8.
		if (_direction == MoveDirection.Left)
		{
			float maximum = _initialPosition.x + widthPerPage * _currentPage;
			
			if ((transform.localPosition.x + mMomentum.x) > maximum)
			{
				mMomentum.x = (maximum - transform.localPosition.x) / 5f;
			}
		}
		else if (_direction == MoveDirection.Right)
		{
			float minimum = _initialPosition.x + widthPerPage * (_currentPage - 1);
			
			if ((transform.localPosition.x + mMomentum.x) < minimum)
			{
				mMomentum.x = (minimum - transform.localPosition.x) / 5f;
			}
		}
		
		ApplyWall2();
	}

	void ApplyWall2()
	{		
		// Hard clamp whatever the momentum. The upper bound is the current page's end. The lower
		// bound is its start, or the previous page's start while moving Right past page 1, so a
		// move back isn't stopped. Hitting either bound zeroes momentum.
		float maximum = _initialPosition.x + widthPerPage * _currentPage;
		if (transform.localPosition.x > maximum)
		{
			Vector3 pos = new Vector3(
				maximum,
				transform.localPosition.y,
				transform.localPosition.z
				);
			
			transform.localPosition = pos;
			mMomentum = Vector2.zero;
		}
		
		if (_direction == MoveDirection.Right && _currentPage > 1)
		{
			maximum = _initialPosition.x + widthPerPage * (_currentPage - 2);
		}
		else
		{
			maximum = _initialPosition.x + widthPerPage * (_currentPage - 1);
		}
		if (transform.localPosition.x < maximum)
		{
			Vector3 pos = new Vector3(
				maximum,
				transform.localPosition.y,
				transform.localPosition.z
				);
			
			transform.localPosition = pos;
			mMomentum = Vector2.zero;
		}
	}
}
