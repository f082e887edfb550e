/*
 * Each test registers, opens the Shop modal from a scene through Open, and reads the item grid,
 * whose children are named by shop item id. Open returns only once the grid is filled, the loading
 * indicator is off and the product data has arrived. A tap on a priced item therefore meets a
 * ready store, unless a test resets IsProductDataReceived itself. Purchases are checked on screen
 * (card animation, message box) and in the user info User returns. IsUpdateUserInfo on the
 * ShopController tells whether the screen below receives the new info when the shop closes.
 */
using System;
using System.Linq;
using System.Text;
using UnityEngine;
using Xunit;

/// <summary>
/// The Shop modal: one shop's items as its opener selects them, a free item bought through coins/buy and
/// shop_items/buy, a priced one through the store stand-in (unpaid, or made paid by the test), and the new
/// user info handed back to the screen below.
/// </summary>
public class ShopTests : Fixture
{
	/// <summary>
	/// Escaped because it goes into query strings built by hand.
	/// </summary>
	static string Sid { get { return WWW.EscapeURL(BeatPrefs.GetSessionId()); } }

	static string[] Items()
	{
		GameObject grid = Commands.Find("ShopPanel/Items");
		// Child names in grid order. Returns an empty array while the grid is missing, so WaitFor
		// can poll before the panel exists.
		return grid == null ? new string[0] : grid.transform.Cast<Transform>().Select(t => t.name).ToArray();
	}

	static ShopController Shop()
	{
		return ModalManager.Instance.GetModal("Shop").GetComponent<ShopController>();
	}

	// The scene, its Shop modal cached, then the taps that open it; the store's product list has come.
	void Open(string scene, params string[] taps)
	{
		Load(scene);
		Assert.True(WaitFor(() => ModalManager.Instance != null && ModalManager.Instance.GetModal("Shop") != null));
		Run(taps);
		Assert.True(WaitFor(() => Items().Length > 0 && !NGUIExUILoading.IsShow && BeatInAppPurchase.Instance.IsProductDataReceived));
	}

	static string Message()
	{
		return BeatMessageBox.IsShow ? Label("MessageBox/Message") : null;
	}

	[Fact]
	public void MyPagesShopSellsAFreeCardPackShowsTheCardAndMyPageTheNewCoins()
	{
		Register();
		// CloseButton first dismisses the MyPage popup.
		Open("MyPage", "tap CloseButton", "tap ShopButton");
		Assert.Equal(new[] { "11", "12", "51", "52" }, Items());
		Assert.Equal("カード1枚", Label("51/Label(Name)"));
		Assert.Equal("￥240", Label("52/Label(Price)"));
		Assert.True(WaitFor(() => Commands.Find("51/Texture(Thumbnail)").GetComponent<UITexture>().mainTexture != null));
		Assert.Equal("item_51_thumb", Commands.Find("51/Texture(Thumbnail)").GetComponent<UITexture>().mainTexture.name);

		// The free item 51 costs coins. The 300 a fresh player holds (see the unpaid test) drop to
		// 270, and the cards go from one to two.
		Run("tap 51");
		Assert.True(WaitFor(() => UnityEngine.Object.FindObjectOfType(typeof(CardGetAnimationController)) != null));
		var got = (CardGetAnimationController)UnityEngine.Object.FindObjectOfType(typeof(CardGetAnimationController));
		UserInfo me = User();
		Assert.Equal(270, me.coin);
		Assert.Equal(2, me.cards.Length);
		Assert.True(WaitFor(() => got.card.sharedMaterial != null && got.card.sharedMaterial.mainTexture != null));
		Assert.Equal("card_" + me.cards[1].card_id + "_original", got.card.sharedMaterial.mainTexture.name);
		Assert.True(Shop().IsUpdateUserInfo);

		Run("tap OKButton", "tap ShopCloseButton");
		// After OK and closing the shop, MyPage shows 270, which proves the handed-back user info.
		Assert.True(WaitFor(() => Label("coin") == "270"));
	}

	[Fact]
	public void APricedItemWaitsForTheStoreThenShowsItsUnpaidAnswerAndBuysNothing()
	{
		Register();
		Open("MyPage", "tap CloseButton", "tap ShopButton");
		// Reflection turns the flag off so the tap meets a store that isn't ready.
		var received = typeof(BeatInAppPurchase).GetProperty("IsProductDataReceived");
		received.SetValue(BeatInAppPurchase.Instance, false);
		Run("tap 52");
		Assert.Contains("ストアの準備中です", Message());
		Run("tap CloseButton");

		// With the flag back on, the tap reaches the store, whose answer fails. Nothing is handed
		// back, coins stay at 300 and the single card remains.
		received.SetValue(BeatInAppPurchase.Instance, true);
		Run("tap 52");
		Assert.True(WaitFor(() => Message() != null));
		Assert.Contains("failed", Message());
		Assert.False(NGUIExUILoading.IsShow);
		Assert.False(Shop().IsUpdateUserInfo);
		UserInfo me = User();
		Assert.Equal(300, me.coin);
		Assert.Single(me.cards);
	}

	[Fact]
	public void APaidCardPackGoesThroughCoinsBuyWithTheReceiptAndShowsEveryCard()
	{
		Register();
		Open("MyPage", "tap CloseButton", "tap ShopButton");
		// Fires the store's success event by hand for product 12 with a base64 receipt.
		StoreKitManager.purchaseSuccessfulEvent(new StoreKitTransaction {
			productIdentifier = "example.item.12", transactionIdentifier = "t1", quantity = 1,
			base64EncodedTransactionReceipt = Convert.ToBase64String(Encoding.UTF8.GetBytes("receipt"))
		});
		Assert.True(WaitFor(() => UnityEngine.Object.FindObjectOfType(typeof(CardGetAnimationController)) != null));
		var got = (CardGetAnimationController)UnityEngine.Object.FindObjectOfType(typeof(CardGetAnimationController));
		// Product 12 yields three cards, so the one starting card plus three makes four.
		Assert.Equal(3, got.animationController.textures.Length);
		Assert.Equal(4, User().cards.Length);
		// Each card in turn, then OK after the last.
		for (int i = 0; i < 3; i++) {
			// The first two cards show NextCardButton and the third shows OKButton, while the card
			// shows textures[i].
			string button = i < 2 ? "NextCardButton" : "OKButton";
			Assert.True(WaitFor(() => Commands.Find(button) != null));
			Assert.Same(got.animationController.textures[i], got.card.sharedMaterial.mainTexture);
			if (i < 2) {
				Assert.Null(Commands.Find("OKButton"));
				Run("tap NextCardButton");
				// Waiting for the old Next button to go keeps the next round from finding it
				// again.
				Assert.True(WaitFor(() => Commands.Find("NextCardButton") == null));
			}
		}
	}

	[Fact]
	public void TheCardBoxSelectsItsShopAfterShowingAndGetsTheLargerBoxBack()
	{
		Register();
		// The Card scene's box shop offers only items 21 and 22.
		Open("Card", "tap CardBoxShopButton");
		Assert.Equal(new[] { "21", "22" }, Items());
		Run("tap 21");
		Assert.True(WaitFor(() => Message() != null));
		Assert.True(Shop().IsUpdateUserInfo);
		Run("tap CloseButton", "tap ShopCloseButton");
		// Buying 21 raises the box to 15, shown once the shop closes.
		Assert.True(WaitFor(() => Label("CardBoxCount") == "15"));

		// Reopened for cards, the shop starts afresh: no hand-back until something is bought.
		Run("tap CardShopButton");
		// The default shop's four items are back.
		Assert.True(WaitFor(() => Items().Length == 4));
		Assert.False(Shop().IsUpdateUserInfo);
	}

	[Fact]
	public void ItemSelectsFullBoxNoticeOpensTheBoxShopAndItsShopButtonTheDefaultOne()
	{
		Register();
		for (int i = 0; i < 9; i++) {
			// Nine rounds of coins/buy plus shop_items/buy for item 51 fill the card box.
			Get("coins/buy?sid=" + Sid + "&receipt=&os=2&signature=&shop_item_id=51");
			Get("shop_items/buy?sid=" + Sid + "&shop_item_id=51");
		}
		BeatPrefs.SetPlayMusicId(1);
		Load("ItemSelect");
		Assert.True(WaitFor(() => ModalManager.Instance != null && ModalManager.Instance.GetModal("Shop") != null && !NGUIExUILoading.IsShow));
		// With a full box, Play shows a notice whose ShopButton opens the box shop.
		Run("tap PlayButton");
		Assert.True(WaitFor(() => Message() != null));
		Run("tap MessageBox/ShopButton");
		Assert.True(WaitFor(() => Items().Length > 0));
		Assert.Equal(new[] { "21", "22" }, Items());

		Run("tap ShopCloseButton");
		Assert.True(WaitFor(() => Commands.Find("ShopPanel") == null));
		// ItemSelect's own ShopButton opens the default four-item shop.
		Run("tap ItemSelect/ShopButton");
		Assert.True(WaitFor(() => Items().Length == 4));
	}
}
