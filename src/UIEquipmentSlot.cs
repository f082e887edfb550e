/*
 * Ties an item slot to one slot of an InvEquipment: it shows what that slot holds and swaps items
 * through the equipment. With no equipment assigned, it shows nothing and hands back any item
 * offered.
 */
using UnityEngine;

/// <summary>
/// Radical departure from the UIItemStorage-based logic, this script simply links against the specified inventory,
/// listening to and modifying it directly. No scripting necessary.
/// </summary>

[AddComponentMenu("NGUI/Examples/UI Equipment Slot")]
public class UIEquipmentSlot : UIItemSlot
{
	public InvEquipment equipment;
	public InvBaseItem.Slot slot;

	// Equipment slots are linked to the player's equipment
	protected override InvGameItem observedItem { get { return (equipment != null) ? equipment.GetItem(slot) : null; } }

	// Try to equip the item
	protected override InvGameItem Replace(InvGameItem item) { return (equipment != null) ? equipment.Replace(slot, item) : item; }
}
