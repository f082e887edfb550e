/*
 * Drag-and-drop image proxy. Transport copies an NGUIExTransportable's texture into this object's
 * UITexture, draws it at depth 255 and disables the source's drag-camera and button-message
 * components. While the left mouse button stays down, Update makes the image follow the pointer.
 * On release it hides the image, notifies the object under the pointer and re-enables the source.
 */
using UnityEngine;

[AddComponentMenu("NGUI/NGUI Extension/Image Transporter")]
public class NGUIExImageTransporter : MonoBehaviour {

	public UIRoot uiRoot;

	UITexture _view;

	public NGUIExTransportable TransportableObject {get;private set;}
	
	void Awake()
	{
		_view = GetComponent<UITexture>();
		// The view starts hidden. A null mainTexture marks that no drag is in progress.
		_view.enabled = false;
	}

	public void Transport(NGUIExTransportable obj)
	{
		TransportableObject = obj;
		_view.mainTexture = obj.texture.mainTexture;
		_view.enabled = true;
		_view.depth = 255;
		obj.GetComponent<UIDragCamera>().enabled = false;
		obj.GetComponent<UIButtonMessage>().enabled = false;
	}

	void Update()
	{
		if(_view.mainTexture != null)
		{
			if(Input.GetMouseButton(0))
			{
				var pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				// The pointer is converted into uiRoot's local space; only x and y follow it, and
				// this object's z is kept.
				var local = uiRoot.transform.InverseTransformPoint(pos);
				transform.localPosition = new Vector3(local.x, local.y, transform.localPosition.z);	
			}
			else
			{
				_view.mainTexture = null;
				_view.enabled = false;
				if(TransportableObject != null)
				{
					Notify ();
					TransportableObject.GetComponent<UIDragCamera>().enabled = true;
					TransportableObject.GetComponent<UIButtonMessage>().enabled = true;
					TransportableObject = null;
				}
			}
		}
	}

	void Notify ()
	{
		RaycastHit hit;
		Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
		// The ray reaches 1000 units and only hits colliders. The hit object receives
		// OnTransported with this transporter as the argument.
		if (Physics.Raycast(ray, out hit, 1000.0f)) {
			hit.transform.gameObject.SendMessage("OnTransported", gameObject, SendMessageOptions.DontRequireReceiver);
		}
	}
}
