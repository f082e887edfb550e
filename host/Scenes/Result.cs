// The host's result scenes: GameResult (score, exp bar, card draw) with its card-get animation, and the older ResultUpdate
// on the older screen fit (NGUIUtilScalableUIRoot, for the 640x960 design).
using System.Linq;
using UnityEngine;

public static partial class SceneTable
{
	[Scene]
	static void GameResult()
	{
		GameObject root = UI();
		var page = Obj("GameResult", root, typeof(fadeOut));
		var c = page.AddComponent<GameResult>();
		// GameResult and LevelUpAnimation sit on the same object and share the level label and the
		// exp slider assigned below.
		var bar = page.AddComponent<LevelUpAnimation>();
		// 22050 samples at 44100 Hz is a 0.5 s clip, and 4410 samples is 0.1 s. No sample data is
		// written to either clip.
		c.levelUpSound = AudioClip.Create("levelup", 22050, 1, 44100);
		bar.sliderSound = AudioClip.Create("slider", 4410, 1, 44100);
		c.level = bar.level = Label(page, "Level");
		c.nextLevel = bar.nextExpBar = Add<UISlider>(page, "NextExpBar");
		// The exp bar starts empty.
		bar.nextExpBar.sliderValue = 0f;
		c.exp = Label(page, "Exp");
		c.staminaFull = Label(page, "StaminaFull");
		c.musicTitle = ScrollLabel(page, "MusicTitle");
		c.baseScore = Label(page, "BaseScore");
		c.excellentNum = Label(page, "ExcellentNum");
		c.goodNum = Label(page, "GoodNum");
		c.missNum = Label(page, "MissNum");
		c.comboNum = Label(page, "ComboNum");
		c.itemBonus = Label(page, "ItemBonus");
		c.levelBonus = Label(page, "LevelBonus");
		c.cardBonus = Label(page, "CardBonus");
		c.gameBonus = Label(page, "GameBonus");
		c.totalScore = Label(page, "TotalScore");
		c.clearRank = Label(page, "ClearRank");
		c.highScore = Sprite(page, "HighScore", "HighScore");
		c.stageClear = Sprite(page, "StageClear", "StageClear");
		c.notCleared = Sprite(page, "NotCleared", "NotCleared");
		c.chargeButton = Activated(Button(page, "ChargeButton", page, "OnCharge"));
		c.drawCardButton = Activated(Button(page, "DrawCardButton", page, "OnDrawCard"));
		c.replayButton = Activated(Button(page, "ReplayButton", page, "OnReplay"));
		c.mypageButton = Activated(Button(page, "MyPageButton", page, "OnHome"));
		c.shopButton = Activated(Button(page, "ShopButton", page, "OnShowShop"));
		// This loads the prefab built by CardGetAnimation below from the same path; the Shop scene
		// loads it too.
		c.cardgetAnimationPrefab = (GameObject)Resources.Load("Prefabs/Result/CardGetAnimation");
		c.animationScreen = Add<NGUIExUIScreen>(root, "AnimationScreen");
		c.animationScreen.disableOnAwake = true;
		c.modalManager = Obj("ModalManager", root).AddComponent<ModalManager>();
		// Only Shop is listed as a popup scene here.
		c.modalManager.popupSceneName = new[] { "Shop" };
		Obj("ShowTipsOnLoad", null, typeof(ShowTipsOnLoad));
		Obj("FadeIn", null, typeof(fadeIn));
	}

	// One clip a card: its image and rank at 0.5 s, a sound at 1 s, then NextCardButton (more cards) or OKButton.
	[Prefab("Prefabs/Result/CardGetAnimation")]
	static GameObject CardGetAnimation()
	{
		var go = Obj("CardGetAnimation");
		var c = go.AddComponent<CardGetAnimationController>();
		var anim = Obj("CardAnimation", go);
		var a = c.animationController = anim.AddComponent<AnimationController>();
		// The single MeshRenderer is both the controller's card and the animation's change target.
		a.changeTarget = c.card = Add<MeshRenderer>(anim, "Card");
		a.exclusiveSprites = new[] { "N", "R", "SR", "SSR" }.Select(r => Sprite(anim, "Rank" + r, "Rank" + r)).ToArray();
		// All four rank sprites start hidden.
		foreach (UISprite rank in a.exclusiveSprites) rank.gameObject.SetActive(false);
		a.soundEffect = Add<AudioSource>(anim, "SoundEffect");
		a.soundEffect.playOnAwake = false;
		a.soundEffect.clip = AudioClip.Create("cardget", 4410, 1, 44100);
		// OKButton is given no target object and sends OnCardGetNext, and it is switched on at the
		// end of the clip. NextCardButton, which sends OnNext to the animation object, is switched
		// off at that point.
		c.okButton = Button(go, "OKButton", null, "OnCardGetNext").GetComponent<UIButtonMessage>();
		a.enabledAtLast = new[] { c.okButton.gameObject };
		a.disableAtLast = new[] { Button(go, "NextCardButton", anim, "OnNext") };
		// Animation events go to the scripts on anim, where the Animation is added.
		// AnimationController there must therefore answer to RepeatQueuedStart, PlaySE and
		// RepeatQueuedEnd.
		var clip = new AnimationClip { name = "CardGet", length = 1.5f };
		clip.AddEvent(new AnimationEvent { time = 0.5f, functionName = "RepeatQueuedStart" });
		clip.AddEvent(new AnimationEvent { time = 1f, functionName = "PlaySE" });
		clip.AddEvent(new AnimationEvent { time = 1.5f, functionName = "RepeatQueuedEnd" });
		var animation = anim.AddComponent<Animation>();
		animation.clip = clip;
		a.repeatableAnimations = new[] { animation };
		return go;
	}

	[Scene]
	static void ResultUpdate()
	{
		GameObject root = UI("UI Root", typeof(NGUIUtilScalableUIRoot));
		var fit = root.GetComponent<NGUIUtilScalableUIRoot>();
		fit.manualWidth = 640;
		fit.manualHeight = 960;
		var page = Obj("ResultUpdate", root, typeof(fadeOut));
		var c = page.AddComponent<ResultUpdate>();
		c.m_TotalScore = Label(page, "TotalScore");
		c.m_ExcellentNum = Label(page, "ExcellentNum");
		c.m_GoodNum = Label(page, "GoodNum");
		c.m_MissNum = Label(page, "MissNum");
		c.m_Rank = Label(page, "Rank");
		// Both buttons send to page, which holds ResultUpdate.
		Button(page, "RetryButton", page, "OnRetry");
		Button(page, "HomeButton", page, "OnHome");
	}
}
