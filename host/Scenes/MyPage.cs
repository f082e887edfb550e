// The host's MyPage scene: the hub every later screen comes back to.
using UnityEngine;

public static partial class SceneTable
{
	[Scene]
	static void MyPage()
	{
		GameObject root = UI();
		var page = Obj("MyPage", root, typeof(SAQuit));
		var controller = page.AddComponent<MyPageController>();
		controller.chargeButton = Activated(Button(page, "ChargeButton", page, "OnCharge"));
		controller.playButton = Activated(Button(page, "PlayButton", page, "OnPlay"));
		controller.messageButton = Activated(Button(page, "MessageButton", page, "OnShowMessage"));
		Button(page, "SettingButton", page, "OnShowSetting");
		Button(page, "CardButton", page, "OnShowCard");
		Button(page, "ShopButton", page, "OnShowShop");
		Button(page, "RankingButton", page, "OnShowRanking");
		var modals = Obj("ModalManager", root).AddComponent<ModalManager>();
		modals.popupSceneName = new[] { "Shop", "RankingMusicList" };
	}
}
