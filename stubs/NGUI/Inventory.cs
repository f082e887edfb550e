// Stand-in for the inventory example types shipped with NGUI 2.x (items, databases, equipment, item slots).
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public class InvBaseItem
{
	public enum Slot { None, Weapon, Shield, Body, Head, Hands, Feet, Trinket }

	public int id16;
	public string name;
	public Slot slot;
	public int minItemLevel = 1;
	public int maxItemLevel = 50;
	public string iconName;
}

public class InvGameItem
{
	public enum Quality { Poor, Common, Fine, Good, Great, Superior, Rare, Epic, Heroic, Mythic, Legendary, Divine }

	public Quality quality = Quality.Common;
	public int itemLevel = 1;
	readonly int mId;
	readonly InvBaseItem mBase;

	public InvGameItem(int id, InvBaseItem bi)
	{
		mId = id;
		mBase = bi;
	}

	public int id { get { return mId; } }
	public InvBaseItem baseItem { get { return mBase; } }
	public string name { get { return mBase == null ? null : quality + " " + mBase.name; } }
}

// An item's 32-bit id is its database id in the high 16 bits and its id16 in the low ones.
public class InvDatabase : MonoBehaviour
{
	public int databaseID;
	public List<InvBaseItem> items = new List<InvBaseItem>();

	public static InvDatabase[] list
	{
		get {
			Object[] all = FindObjectsOfType(typeof(InvDatabase));
			var dbs = new InvDatabase[all.Length];
			for (int i = 0; i < all.Length; i++) dbs[i] = (InvDatabase)all[i];
			return dbs;
		}
	}

	public static InvBaseItem FindByID(int id32)
	{
		foreach (InvDatabase db in list) {
			if (db.databaseID != (id32 >> 16)) continue;
			foreach (InvBaseItem item in db.items) if (item.id16 == (id32 & 0xFFFF)) return item;
		}
		return null;
	}
}

public class InvEquipment : MonoBehaviour
{
	readonly Dictionary<InvBaseItem.Slot, InvGameItem> mItems = new Dictionary<InvBaseItem.Slot, InvGameItem>();

	// Puts item (null empties the slot) into slot and returns what was there; an item made for another slot is handed back.
	public InvGameItem Replace(InvBaseItem.Slot slot, InvGameItem item)
	{
		if (item != null && (item.baseItem == null || item.baseItem.slot != slot)) return item;
		InvGameItem prev = GetItem(slot);
		mItems[slot] = item;
		return prev;
	}

	public InvGameItem Equip(InvGameItem item)
	{
		return item != null && item.baseItem != null ? Replace(item.baseItem.slot, item) : item;
	}

	public InvGameItem GetItem(InvBaseItem.Slot slot)
	{
		InvGameItem item;
		return mItems.TryGetValue(slot, out item) ? item : null;
	}
}

// Shows the observed item on its label and icon; a click swaps the item held in hand with the slot's.
public abstract class UIItemSlot : MonoBehaviour
{
	public UISprite icon;
	public UILabel label;
	static InvGameItem mHeld;

	protected abstract InvGameItem observedItem { get; }
	protected abstract InvGameItem Replace(InvGameItem item);

	void OnClick() { mHeld = Replace(mHeld); }

	void Update()
	{
		InvGameItem item = observedItem;
		if (label != null) label.text = item != null ? item.name : "";
		if (icon != null) icon.spriteName = item != null ? item.baseItem.iconName : null;
	}
}
