/*
 * Creates member filter entries under the child grid, each initialized with its key, label and
 * handler, kept at unit scale and linked to the step scroller. The grid is repositioned after each
 * addition.
 */
using UnityEngine;

public class MemberSelectItemHolder : MonoBehaviour {

	public GameObject itemPrefab;
	public NGUIExUIStepScroll scrollable;

	public GameObject AddMember(string memberName, string displayName, GameObject eventHandler)
	{
		GameObject memberItem = Instantiate(itemPrefab) as GameObject;
		memberItem.transform.parent = GetComponentInChildren<UIGrid>().transform;
		memberItem.GetComponent<MemberSelectItem>().Initialize(memberName, displayName, eventHandler);
		memberItem.transform.localScale = new Vector3(1f, 1f, 1f);
		memberItem.GetComponent<NGUIExUIStepScrollItem>().scrollable = scrollable;

		GetComponentInChildren<UIGrid>().Reposition();

		return memberItem;
	}

	public void RemoveChildren()
	{
		BeatUtil.RemoveChildren(gameObject);
	}
}
