/*
 * Each frame, copies StaminaManager's stamina to the inherited indicator row and the recovery-time
 * label. The index is stamina minus one (3 gives 2, 0 gives -1) and is only reset when it changes.
 */
using UnityEngine;
using System;

public class BeatStaminaIndicatorController : NGUIExMultipleIndicatorController
{
	public UILabel staminaRecoveryTime;
	
	public void Update ()
	{
		Stamina st = StaminaManager.Instance.Stamina;
		if (st == null) {
			return;
		}
		
		if (staminaRecoveryTime != null) {
			staminaRecoveryTime.text = st.StaminaRecoveryRemainTimeByString;
		}
		
		if (IsStaminaChanged (st.stamina)) {
			this.SetStaminaIndicator (st.stamina);
		}
	}
	
	public void SetStaminaIndicator (int stamina)
	{
		this.SetIndicators (stamina - 1);
	}
	
	public bool IsStaminaChanged (int stamina)
	{
		return this.Index != stamina - 1;
	}
}
