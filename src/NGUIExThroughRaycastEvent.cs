/*
 * Passes NGUI press, drag and scroll events received here on to the nearest BoxCollider found from
 * the parent object upward. Vertical drags are passed up and switch off the UIDragPanelContents on
 * this object; horizontal drags switch it back on. On release, a disabled UIDragPanelContents is
 * re-enabled and sent the release again.
 */
using UnityEngine;

[AddComponentMenu("NGUI/NGUI Extension/Through Raycast Event")]
public class NGUIExThroughRaycastEvent : MonoBehaviour
{
	UIDragPanelContents dragContents;
	/// <summary>
	/// The release is re-sent with SendMessage to this same object, which reaches this component's
	/// OnPress again, so this flag stops that second call from forwarding anything.
	/// </summary>
	bool resendingPress;	//ドラッグ用に送り直したOnPressを親へもう一度渡さない

	void Awake()
	{
		dragContents = this.GetComponent<UIDragPanelContents>();
	}

	public bool throughParent = true;	//今回は常にtrueのままで運用

	/// <summary>
	/// With throughParent set, returns a one-element array holding the first BoxCollider found from
	/// the parent upward; otherwise every BoxCollider in this object and its children, which can
	/// include this object's own.
	/// </summary>
	BoxCollider[] GetColiders()
	{
		BoxCollider[] boxs;
		if(throughParent)
		{
			BoxCollider box = NGUITools.FindInParents<BoxCollider>(gameObject.transform.parent.gameObject);
			boxs = new BoxCollider[]{box};
		}
		else
		{
			boxs = this.GetComponentsInChildren<BoxCollider>();
		}
	
		return boxs;
	}

	void OnPress(bool isPressed)
	{
		if(resendingPress)return;
		Debug.Log("OnPress:"+isPressed);
		BoxCollider[] boxs = GetColiders();
		foreach (BoxCollider box in boxs)
		{
			// Skips this object's own collider and notifies only the first other one.
			if(box.gameObject == this.gameObject)continue;
			UICamera.Notify(box.gameObject, "OnPress", isPressed);
			break;
		}
		
		if(!isPressed && dragContents != null && !dragContents.enabled){
			dragContents.enabled = true;
			resendingPress = true;
			dragContents.gameObject.SendMessage("OnPress", isPressed, SendMessageOptions.DontRequireReceiver);
			resendingPress = false;
		}
	}

	void OnDrag(Vector2 delta)
	{
		Debug.Log("delta="+delta);
		// Example: delta (2, 5) counts as vertical and is passed up while local dragging is
		// disabled; (5, 2) keeps or restores local dragging.
		if(Mathf.Abs(delta.y) > Mathf.Abs(delta.x)){
			BoxCollider[] boxs = GetColiders();
			foreach (BoxCollider box in boxs)
			{
				if(box.gameObject == this.gameObject)continue;
				UICamera.Notify(box.gameObject, "OnDrag", delta);
				break;
			}
			
			if(dragContents != null && dragContents.enabled){
				dragContents.enabled = false;
			}
		}else{
			if(dragContents != null && !dragContents.enabled){
				dragContents.enabled = true;
			}
		}
	}

	void OnScroll(float delta)
	{
		BoxCollider[] boxs = GetColiders();
		foreach (BoxCollider box in boxs)
		{
			if(box.gameObject == this.gameObject)continue;
			UICamera.Notify(box.gameObject, "OnScroll", delta);
			break;
		}
	}

	/// <summary>
	/// Notifies every hit object except this one, first for the mouse position and then for each
	/// touch, so one object can be notified more than once.
	/// </summary>
	void RaycastNotify(string functionName, object data)
	{
		RaycastHit[] hits = Raycast(Input.mousePosition);
		if (hits != null)
		{
			foreach (RaycastHit hit in hits)
			{
				if(hit.transform.gameObject == this.gameObject)continue;
				UICamera.Notify(hit.transform.gameObject, functionName, data);
			}
		}
		
		// Touch events
		for (int i = 0; i < Input.touchCount; ++i)
		{
			Touch touch = Input.GetTouch(i);
			int id = touch.fingerId;

			// Raycast into the screen
			hits = Raycast(touch.position);
			if (hits != null)
			{
				foreach (RaycastHit hit in hits)
				{
					if(hit.transform.gameObject == this.gameObject)continue;
					UICamera.Notify(hit.transform.gameObject, functionName, data);
				}
			}
		}
	}

	static public RaycastHit[] Raycast (Vector3 inPos)
	{
		Camera currentCamera = UICamera.mainCamera;
		// Don't do anything if there is no camera
		if (currentCamera == null) 
		{
			return null;
		}
		
		Vector3 screenPos = currentCamera.ScreenToViewportPoint(inPos);

		// Viewport coordinates outside 0..1 mean the point is off this camera, so no raycast is
		// made.
		if (screenPos.x < 0f || screenPos.x > 1f || screenPos.y < 0f || screenPos.y > 1f)
		{
			return null;
		}

		var ray = currentCamera.ScreenPointToRay(inPos);
		var mask = currentCamera.cullingMask;
		float depth = currentCamera.farClipPlane - currentCamera.nearClipPlane;
		// Casts across the camera's clip range, limited to the layers the camera renders.
		return Physics.RaycastAll(ray, depth, mask);
	}
}
