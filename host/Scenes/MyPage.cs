// The host's MyPage scene: the hub every later screen comes back to; its background and footer menu follow the layout.
using System.Linq;
using UnityEngine;

public static partial class SceneTable
{
	[Scene]
	static void MyPage()
	{
		GameObject root = UI();
		// The two backgrounds carry opposite layout components: DestroyOnLongLayout here and
		// DestroyOnStandardLayout on the next. Going by those names, one of the pair is meant to
		// be left for each screen layout.
		Obj("Background", root, typeof(UISprite), typeof(NGUIExDestroyOnLongLayout)).GetComponent<UISprite>().spriteName = "mypage_bg";
		Obj("BackgroundLong", root, typeof(UISprite), typeof(NGUIExDestroyOnStandardLayout)).GetComponent<UISprite>().spriteName = "mypage_bg_long";
		Obj("Quit", root, typeof(SAQuit));
		var page = Obj("MyPage", root);
		page.AddComponent<BeatSceneLogger>().rootScene = true;
		var controller = page.AddComponent<MyPageController>();
		GameObject card = controller.cardBase = Obj("CardBase", page);
		controller.cardImage = Add<UITexture>(card, "CardImage");
		controller.cardLevel = Label(card, "CardLevel");
		controller.nextCardLevel = Add<UISlider>(card, "NextCardLevel");
		controller.nextCardLevelLabel = Label(card, "NextCardLevelLabel");
		var stamina = controller.staminaIndicator = Add<BeatStaminaIndicatorController>(page, "Stamina");
		stamina.staminaRecoveryTime = Label(stamina.gameObject, "RecoveryTime");
		// There is one pip per stamina point, numbered from 1. With a MaxValue of 5 the pips are
		// Pip1 to Pip5, so the indicator array's length follows Stamina.MaxValue.
		stamina.indicators = Enumerable.Range(1, Stamina.MaxValue).Select(i => Indicator(stamina.gameObject, "Pip" + i, "stamina_off", "stamina_on")).ToArray();
		// Every button in this scene sends to page, which holds MyPageController. NGUI finds the
		// handler by its name string, so renaming a handler does not cause a compile error.
		controller.chargeButton = Activated(Button(page, "ChargeButton", page, "OnCharge"));
		controller.playButton = Activated(Button(page, "PlayButton", page, "OnPlay"));
		controller.messageButton = Activated(Button(page, "MessageButton", page, "OnShowMessage"));
		var menu = Obj("Menu", page, typeof(NGUIExUIOffset));
		// The menu sits 88 units lower on the long layout (-488 against -400).
		menu.GetComponent<NGUIExUIOffset>().topOnStandardLayout = -400;
		menu.GetComponent<NGUIExUIOffset>().topOnLongLayout = -488;
		Button(menu, "SettingButton", page, "OnShowSetting");
		Button(menu, "CardButton", page, "OnShowCard");
		Button(menu, "ShopButton", page, "OnShowShop");
		Button(menu, "RankingButton", page, "OnShowRanking");
		Obj("RankingBanner", page, typeof(BoxCollider), typeof(UIButton), typeof(ShowRankingButton));
		var modals = Obj("ModalManager", root).AddComponent<ModalManager>();
		// These names must match the scene methods Shop and RankingMusicList, whose roots are
		// built by RankingModal.
		modals.popupSceneName = new[] { "Shop", "RankingMusicList" };
		Bgm(BeatBGMSelector.BgmType.Favorite);
		Obj("FadeIn", null, typeof(fadeIn));
	}
}
