// The host's scenes of the start: Title, Introduction, Agreement, Registration and News.
using System;
using UnityEngine;

public static partial class SceneTable
{
	[Scene]
	static void Title()
	{
		GameObject root = UI();
		var title = Obj("Title", root);
		var controller = title.AddComponent<TitleController>();
		controller.jacketImage = Add<UITexture>(title, "JacketImage");
		// The loading overlay and the message box hide the start button while they show.
		var menu = Obj("Menu", title);
		Button(menu, "StartButton", title, "OnStart");
		root.GetComponentInChildren<NGUIExUILoading>().disableOnShow = root.GetComponentInChildren<BeatMessageBox>().disableOnShow = menu;
		Bgm(BeatBGMSelector.BgmType.Title);
	}

	[Scene]
	static void Introduction()
	{
		var intro = Obj("Introduction", UI());
		var controller = intro.AddComponent<IntroductionController>();
		controller.introductionTitle = Sprite(intro, "IntroductionTitle", "introduction_title");
		controller.howToPlayTitle = Sprite(intro, "HowToPlayTitle", "how_to_play_title");
		// Three 540x720 pages side by side, dragged a page at a time through the pager camera, whose 540x720 view stays
		// within them; the dots light the page shown.
		var pager = Add<NGUIExUIPagenatedDraggableCamera>(intro, "PageCamera");
		var view = pager.gameObject.AddComponent<Camera>();
		view.orthographic = true;
		view.orthographicSize = 0.75f;
		view.rect = new Rect(50f / 640, 120f / 960, 540f / 640, 720f / 960);
		pager.indicator = Add<NGUIExExclusiveIndicatorController>(intro, "PageDots");
		controller.indicatorController = pager.indicator;
		controller.howToPlayImages = Obj("HowToPlayImages", intro);
		pager.rootForBounds = controller.howToPlayImages.transform;
		pager.indicator.indicators = new NGUIExIndicator[3];
		for (int i = 0; i < 3; i++) {
			var page = Obj("Page" + (i + 1), controller.howToPlayImages, typeof(BoxCollider), typeof(UISprite));
			page.GetComponent<UISprite>().spriteName = "how_to_play_" + (i + 1);
			page.transform.localScale = new Vector3(540f, 720f, 1f);
			page.transform.localPosition = new Vector3(540f * i, 0f, 0f);
			page.AddComponent<NGUIExUIPagenatedDragCamera>().draggableCamera = pager;
			pager.indicator.indicators[i] = Indicator(pager.indicator.gameObject, "Dot" + (i + 1), "page_dot_off", "page_dot_on");
		}
		Button(intro, "StartButton", intro, "OnStart");
		Bgm(BeatBGMSelector.BgmType.Default);
	}

	[Scene]
	static void Agreement()
	{
		var agreement = Obj("Agreement", UI());
		agreement.AddComponent<AgreementController>();
		WebPage(agreement, "agreement");
		Button(agreement, "AgreeButton", agreement, "OnAgree");
		Bgm(BeatBGMSelector.BgmType.Default);
	}

	[Scene]
	static void Registration()
	{
		GameObject root = UI();
		var registration = Obj("Registration", root);
		var controller = registration.AddComponent<RegistrationController>();
		controller.registerNicknameInput = TextInput(registration, "NicknameInput");
		controller.registerInvitationIdInput = TextInput(registration, "InvitationIdInput");
		controller.restoreNicknameInput = TextInput(registration, "RestoreNicknameInput");
		controller.restorePasswordInput = TextInput(registration, "RestorePasswordInput");
		controller.registerButton = Activated(Button(registration, "RegisterButton", registration, "OnRegister"));
		controller.restoreButton = Activated(Button(registration, "RestoreButton", registration, "OnRestore"));
		root.GetComponentInChildren<BeatMessageBox>().startBeatButton.GetComponent<UIButtonMessage>().target = registration;
		Bgm(BeatBGMSelector.BgmType.Default);
	}

	// The day's news page and Next to MyPage.
	[Scene]
	static void News()
	{
		var news = Obj("News", UI());
		news.AddComponent<NewsController>().dontShowCheckBox = Add<UICheckbox>(news, "DontShowCheckBox");
		WebPage(news, "news");
		Button(news, "NextButton", news, "OnNext");
		Bgm(BeatBGMSelector.BgmType.Default);
	}

	/// <summary>A page of the server in a web view fitted to a width x height rectangle.</summary>
	static NGUIExWebView WebPage(GameObject parent, string page, float width = 560f, float height = 640f)
	{
		var view = Add<NGUIExWebView>(parent, "WebView");
		view.Url = new Uri(new Uri(BeatConfig.ApiServer), "/pages/" + page).ToString();
		view.transform.localScale = new Vector3(width, height, 1f);
		return view;
	}

	/// <summary>The BGM player (kept across scenes, its default clip a silent minute) and the scene's choice of music.</summary>
	static void Bgm(BeatBGMSelector.BgmType type)
	{
		var audio = Obj("BGM", null, typeof(BeatAudioController)).GetComponent<BeatAudioController>();
		audio.defaultBgm = AudioClip.Create("default_bgm", 44100 * 60, 1, 44100);
		audio._audioSourceBGM = Add<AudioSource>(audio.gameObject, "BGMSource");
		audio._audioSourceBGM.loop = true;
		Obj("BGMSelector").AddComponent<BeatBGMSelector>().type = type;
	}

	static UIInput TextInput(GameObject parent, string name)
	{
		var input = Add<UIInput>(parent, name);
		input.gameObject.AddComponent<NGUIExUIInputValidator>();
		return input;
	}

	/// <summary>A button that NGUIExUIActivator switches on and off.</summary>
	static NGUIExUIActivator Activated(GameObject button)
	{
		var activator = button.AddComponent<NGUIExUIActivator>();
		activator.target = button.GetComponent<UIButton>();
		return activator;
	}
}
