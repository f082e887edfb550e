// The host's song select: MusicSelect, ItemSelect and the play set-up prefab they hand on.
using System.Linq;
using UnityEngine;

public static partial class SceneTable
{
	// A jacket carousel of seven slots turned by a wheel; the purchase objects live on across scenes.
	[Scene]
	static void MusicSelect()
	{
		GameObject root = UI();
		// Purchases runs before the page is built, so the billing objects already exist when the
		// controller is added.
		Purchases();
		Bgm(BeatBGMSelector.BgmType.Default);
		var page = Obj("MusicSelect", root, typeof(BeatSceneLogger));
		var showCase = Add<NGUIExUIShowCase>(page, "ShowCase");
		// This builds seven slots, Jacket0 to Jacket6. center is set on the slot whose index
		// equals showCase.centerIndex as read while the slots are built, so with a centerIndex of
		// 3 only Jacket3 is the centre.
		showCase.items = Enumerable.Range(0, 7).Select(i => {
			var item = Add<NGUIExUIShowCaseItem>(showCase.gameObject, "Jacket" + i);
			item.main = Add<UITexture>(item.gameObject, "Main");
			item.shadow = Add<UITexture>(item.gameObject, "Shadow");
			item.center = i == showCase.centerIndex;
			return item;
		}).ToArray();
		showCase.eventReceiver = page;
		showCase.viewCamera = Add<Camera>(page, "ShowCaseCamera");
		// The wheel's collider takes the touches, and NGUIExTouchWheel reports them to the
		// showcase object.
		Obj("Wheel", showCase.gameObject, typeof(BoxCollider)).AddComponent<NGUIExTouchWheel>().eventReceiver = showCase.gameObject;
		var controller = page.AddComponent<MusicSelectController>();
		controller.showCase = showCase;
		controller.musicName = ScrollLabel(page, "MusicName");
		controller.bestScoreTitle = Sprite(page, "BestScoreTitle", "title_best_score");
		controller.bestScore = Label(page, "BestScore");
		controller.priceTitle = Sprite(page, "PriceTitle", "title_price");
		controller.price = Label(page, "Price");
		controller.sort = Label(page, "Sort");
		controller.playButton = Activated(Button(page, "PlayButton", page, "OnPlayOrBuy"));
		Button(page, "PreviewButton", page, "OnPreviewMusic");
		Button(page, "SortButton", page, "OnSortMusic");
		Button(page, "ShopButton", page, "OnShowShop");
		Obj("BackButton", page, typeof(BoxCollider), typeof(BackButton));
		// Only Shop pops up here; ItemSelect also adds RankingDetail.
		Obj("ModalManager", root).AddComponent<ModalManager>().popupSceneName = new[] { "Shop" };
	}

	// Difficulty and speed sliders, item checkboxes, charge, shop, ranking and play.
	[Scene]
	static void ItemSelect()
	{
		GameObject root = UI();
		var page = Obj("ItemSelect", root, typeof(BeatSceneLogger));
		var controller = page.AddComponent<ItemSelectController>();
		controller.musicTitle = ScrollLabel(page, "MusicTitle");
		controller.exp = Label(page, "Exp");
		controller.nextLevel = Add<UISlider>(page, "NextLevel");
		controller.staminaFull = Label(page, "StaminaFull");
		controller.bonusPlus = Label(page, "BonusPlus");
		controller.boostFull = Label(page, "BoostFull");
		controller.useBonusPlus = Add<UICheckbox>(page, "UseBonusPlus");
		controller.useBoostFull = Add<UICheckbox>(page, "UseBoostFull");
		// Difficulty has three steps and speed has four, and each label starts at its first value.
		controller.difficultySlider = Selector(page, "Difficulty", "OnDifficultyChange", "EASY", "NORMAL", "HARD");
		controller.speedSlider = Selector(page, "Speed", "OnSpeedChange", "1", "2", "3", "4");
		controller.chargeButton = Activated(Button(page, "ChargeButton", page, "OnCharge"));
		controller.playButton = Activated(Button(page, "PlayButton", page, "OnPlay"));
		Button(page, "ShopButton", page, "OnShowShop");
		Button(page, "RankingButton", page, "OnShowRanking");
		Obj("BackButton", page, typeof(BoxCollider), typeof(BackButton));
		controller.modalManager = Obj("ModalManager", root).AddComponent<ModalManager>();
		controller.modalManager.popupSceneName = new[] { "Shop", "RankingDetail" };
		Bgm(BeatBGMSelector.BgmType.Default);
		Obj("FadeIn", null, typeof(fadeIn));
	}

	/// <summary>A stepped slider whose label shows values[index], sending the index to its parent's function.</summary>
	static NGUIExStringSelectableSlider Selector(GameObject parent, string name, string function, params string[] values)
	{
		// numberOfSteps equals values.Length, so with three values the slider stops at 0, 0.5 and
		// 1 for indexes 0 to 2. sliderValue 0 matches values[0] on the label. values needs at
		// least one entry, because values[0] is read.
		var slider = Add<UISlider>(parent, name + "Slider");
		slider.numberOfSteps = values.Length;
		slider.sliderValue = 0f;
		var selector = slider.gameObject.AddComponent<NGUIExStringSelectableSlider>();
		selector.label = Label(slider.gameObject, name + "Label", values[0]);
		selector.values = values;
		// The index is sent to parent, where the page's controller sits, under the function's
		// name.
		selector.eventReceiver = parent;
		selector.function = function;
		return selector;
	}

	[Prefab("Prefabs/MusicalGame/SetupMusicalGameConfig")]
	static GameObject SetupMusicalGameConfig()
	{
		// The prefab holds only SetupMusicGameConfig, at the path named in the attribute.
		return Obj("SetupMusicalGameConfig", null, typeof(SetupMusicGameConfig));
	}
}
