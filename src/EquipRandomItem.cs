/*
 * On click, picks a random base item from the first database, gives it a random quality and level,
 * and equips it on the assigned InvEquipment.
 */
using UnityEngine;

/// <summary>
/// Simple script that demonstrates how to equip a random item and change player's stats.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Random Item")]
public class EquipRandomItem : MonoBehaviour
{
	public InvEquipment equipment;

	void OnClick ()
	{
		if (equipment == null) return;

		// Get an item for the inventory
		var items = InvDatabase.list[0].items;
		if(items.Count == 0) return;
		
		// 12 = max item quality
		int max = 12;
		// Integer Random.Range excludes Count, so id is always a valid index.
		int id = Random.Range(0, items.Count);
		InvBaseItem baseItem = items[id];
		// Wrap it in an item that can be modified
		InvGameItem newItem = new InvGameItem(id,baseItem);

		newItem.quality = (InvGameItem.Quality)Random.Range(0, max);
		newItem.itemLevel = NGUITools.RandomRange(baseItem.minItemLevel, baseItem.maxItemLevel);

		// Equip it
		equipment.Equip(newItem);
	}
}
