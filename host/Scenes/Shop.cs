// The host's Shop modal: a sliding panel listing one shop's items, the card-get screen, and the purchase objects.
using UnityEngine;

public static partial class SceneTable
{
	[Scene]
	static void Shop()
	{
		GameObject panel;
		GameObject root = RankingModal("Shop", "ShopPanel", out panel);
		var c = root.AddComponent<ShopController>();
		c.itemHolder = Add<UIGrid>(panel, "Items");
		c.itemPrefab = (GameObject)Resources.Load("Prefabs/Shop/Item(Shop)");
		c.cardgetAnimationPrefab = (GameObject)Resources.Load("Prefabs/Result/CardGetAnimation");
		c.animationScreen = Add<NGUIExUIScreen>(panel, "AnimationScreen");
		c.animationScreen.disableOnAwake = true;
		Obj("ShopCloseButton", panel, typeof(BoxCollider), typeof(UIButton), typeof(CloseButton));
		Purchases();
	}

	[Prefab("Prefabs/Shop/Item(Shop)")]
	static GameObject ShopItem()
	{
		var item = Button(null, "Item(Shop)", null, "OnBuy");
		Label(item, "Label(Name)");
		Label(item, "Label(Price)");
		Add<UITexture>(item, "Texture(Thumbnail)");
		return item;
	}

	/// <summary>
	/// The billing objects, kept across scenes; a scene that buys places them (their Awake drops a second copy).
	/// </summary>
	public static void Purchases()
	{
		Obj("SAInAppPurchaseManager", null, typeof(SAInAppPurchaseManager));
		Obj("BeatInAppPurchase", null, typeof(BeatInAppPurchase));
	}
}
