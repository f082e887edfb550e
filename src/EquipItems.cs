/*
 * On Start, adds an InvEquipment if none exists. For each listed ID it looks up the base item,
 * gives it a random quality and level, and equips it, logging IDs it can't find. The component
 * then removes itself.
 */
using UnityEngine;

/// <summary>
/// Simple script that fills the inventory with items specified in the inspector.
/// </summary>

[AddComponentMenu("NGUI/Examples/Equip Items")]
public class EquipItems : MonoBehaviour
{
	public int[] itemIDs;

	void Start ()
	{
		if (itemIDs != null && itemIDs.Length > 0)
		{
			InvEquipment eq = GetComponent<InvEquipment>();

			if (eq == null)
			{
				eq = gameObject.AddComponent<InvEquipment>();
			}

			int max = 12;

			for (int i = 0, imax = itemIDs.Length; i < imax; ++i)
			{
				int id = itemIDs[i];
				InvBaseItem bi = InvDatabase.FindByID(id);

				if (bi != null)
				{
					InvGameItem gi = new InvGameItem(id, bi);

					// Integer Random.Range excludes 12, so quality indices run from 0 to 11.
					gi.quality = (InvGameItem.Quality)Random.Range(0, max);
					gi.itemLevel = NGUITools.RandomRange(bi.minItemLevel, bi.maxItemLevel);

					eq.Equip(gi);
				}
				else
				{
					Debug.LogWarning("Can't resolve the item ID of " + id);
				}
			}
		}

		Destroy(this);
	}
}
