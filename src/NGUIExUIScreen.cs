/*
 * Makes a GameObject act as a screen: while it is active, each object in disablesOnShow is hidden,
 * and they return when it is disabled. Show records whether Close may hide it, a click closes it
 * when disableOnClick is set, and closing can destroy a linked object.
 */
using UnityEngine;

[AddComponentMenu("NGUI/NGUI Extension/UIScreen")]
public class NGUIExUIScreen : MonoBehaviour {

	public bool disableOnAwake;
	public bool disableOnClick;
	public GameObject[] disablesOnShow;
	public GameObject destroyOnClose;
	
	public bool Closable { get; set; }
	
	void Awake () 
	{
		if (transform.parent != null)
		{
			// Takes the parent's layer, so cameras that render the parent render this too.
			gameObject.layer = transform.parent.gameObject.layer;
		}
		
		if (disableOnAwake)
		{
			gameObject.SetActive(false);
		}
	}
	
	void OnEnable()
	{
		if (disablesOnShow != null)
		{
			foreach (GameObject go in disablesOnShow)
			{
				go.SetActive(false);
			}
		}
	}
	
	void OnDisable()
	{
		if (disablesOnShow != null)
		{
			foreach (GameObject go in disablesOnShow)
			{
				go.SetActive(true);
			}
		}
	}
	
	void OnClick()
	{
		if (disableOnClick)
		{
			Close();
		}
	}
	
	public void Show(bool closable_)
	{
		Closable = closable_;
		gameObject.SetActive(true);
	}
	
	public void Close(bool force = false)
	{
		// Closable starts false, so without force a screen not shown as closable stays open.
		if (!Closable && !force)
		{
			return;
		}
		
		gameObject.SetActive(false);
		
		if (destroyOnClose != null)
		{
			NGUITools.Destroy(destroyOnClose);
		}
	}
}
