/*
 * One member filter entry. MemberName is the key used for filtering, and the label only shows
 * displayName. Selecting the entry highlights it and sends OnSelectMember, with this object, to
 * its handler.
 */
using UnityEngine;

public class MemberSelectItem : MonoBehaviour {

	public UISprite focus;
	public UILabel  label;
	public Color activeColor;
	public Color inactiveColor;

	public GameObject eventHandler;

	public string MemberName { get; private set; }

	void Awake()
	{
		OnUnselectItem();
	}

	public void Initialize(string memberName, string displayName, GameObject eventHandler_)
	{
		label.text = displayName;
		MemberName = memberName;
		eventHandler = eventHandler_;
	}

	void OnSelectItem()
	{
		focus.gameObject.SetActive(true);
		label.color = activeColor;

		eventHandler.SendMessage("OnSelectMember", gameObject);
	}

	void OnUnselectItem()
	{
		focus.gameObject.SetActive(false);
		label.color = inactiveColor;
	}
}
