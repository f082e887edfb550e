/*
 * Switches a target behaviour on or off and shows whichever of two sprites matches that state,
 * starting from defaultActivated in Awake.
 */
using UnityEngine;

[AddComponentMenu("NGUI/NGUI Extension/UIActivator")]
public class NGUIExUIActivator : MonoBehaviour
{
	public UISprite spriteOnEnabled;
	public UISprite spriteOnDisabled;
	public MonoBehaviour target;
	public bool defaultActivated = false;

	void Awake()
	{
		Activate(defaultActivated);
	}

	public void Activate(bool value)
	{
		if(target != null){
			target.enabled = value;
		}

		if(spriteOnEnabled != null){
			spriteOnEnabled.gameObject.SetActive(value);
		}
		if(spriteOnDisabled != null){
			spriteOnDisabled.gameObject.SetActive(!value);
		}
		
		UIButton btn = GetComponent<UIButton>();
		//active状態に合わせてボタンのsprite切り替えを行う
		if(btn != null && spriteOnEnabled != null && spriteOnDisabled != null){
			if(spriteOnEnabled != null && spriteOnEnabled.gameObject.activeSelf){
				btn.tweenTarget = spriteOnEnabled.gameObject;
			}
			if(spriteOnDisabled != null && spriteOnDisabled.gameObject.activeSelf){
				btn.tweenTarget = spriteOnDisabled.gameObject;
			}
		}
	}
}
