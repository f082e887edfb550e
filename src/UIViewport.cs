/*
 * Each LateUpdate, fits this camera's viewport to the screen region between two markers projected
 * through the source camera, and scales orthographic size by that region's height fraction.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
[ExecuteInEditMode]
[AddComponentMenu("NGUI/UI/Viewport Camera")]
public class UIViewport : MonoBehaviour
{
    public Camera sourceCamera;
    public float fullSize = 1f;
    public Transform topLeft;
    public Transform bottomRight;

    Camera mCam;

    void Start ()
    {
        mCam = camera; 
        if (sourceCamera == null) sourceCamera = Camera.main; 
    }

    void LateUpdate ()
    {
        if (topLeft != null && bottomRight != null)
        {
            Vector3 tl = sourceCamera.WorldToScreenPoint(topLeft.position);
            Vector3 br = sourceCamera.WorldToScreenPoint(bottomRight.position);

            // E.g. 1000x800 screen, tl (100,600), br (500,200): rect (0.1, 0.25, 0.4, 0.5); y
            // starts at br because screen y grows upward.
            Rect full = new Rect(
                tl.x / Screen.width,
                br.y / Screen.height,
                (br.x - tl.x) / Screen.width, 
                (tl.y - br.y) / Screen.height);

            float orthoSize = fullSize * full.height;
		
		    if (full != mCam.rect) mCam.rect = full;
		    if (mCam.orthographicSize != orthoSize) mCam.orthographicSize = orthoSize;
        }
    }
}
