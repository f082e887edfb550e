// The host's card scenes: the card box with its member tabs and evolution panel, the album, the CardDetail modal and
// their prefabs (an album card passes vertical drags up to its row). UI units are screen pixels from the centre; a parent
// is placed after its children are added.
using UnityEngine;

public static partial class SceneTable
{
	/// <summary>
	/// Built when SceneTable.Install's scene builder invokes this method by name; afterwards every
	/// new parentless object (the UI root, ThumbnailLoader and ModalManager) is walked by Fill,
	/// which reaches the window through the root it is moved under.
	/// </summary>
	[Scene]
	static void Card()
	{
		// The tabs' selector raycasts the centred tab; a card dropped on the panel is raycast from the camera. The
		// loader and ModalManager sit outside the root, which the Shop modal switches off. The thumbnails' window is
		// 600 taller while the evolution panel is closed; on a tall screen 176 taller, its top 88 higher. The window comes
		// first, so that its extender has taken its size when CardController.Start extends it.
		var window = Obj("CardWindow", null, typeof(UISprite), typeof(NGUIExAutoScaleExtender), typeof(NGUIExUIPanelOffset)).AddComponent<NGUIExScaleExtender>();
		GameObject root = UI();
		window.transform.parent = root.transform;
		// The window sits 240 above the centre and spans 620 by 240 units until its extender grows
		// it.
		CardsAt(window.gameObject, 0, 240).transform.localScale = new Vector3(620f, 240f, 1f);
		window.GetComponent<NGUIExUIPanelOffset>().offsetOnLongLayout = 88;
		window.GetComponent<UISprite>().spriteName = "card_window";
		window.extendedScale = new Vector3(0f, 600f, 0f);
		root.AddComponent<BeatSceneLogger>();
		root.GetComponentInChildren<Camera>().nearClipPlane = -10f;
		var card = root.AddComponent<CardController>();
		card.cardCount = Label(root, "CardCount");
		card.cardBoxCount = Label(root, "CardBoxCount");
		card.toolTipUpper = Label(root, "ToolTipUpper");
		card.toolTipBellow = Label(root, "ToolTipBellow");
		Button(root, "AlbumButton", root, "OnShowAlbum");
		Button(root, "CardBoxShopButton", root, "OnShowCardBoxShop");
		Button(root, "CardShopButton", root, "OnShowCardShop");
		Button(root, "MemberLeftButton", root, "OnMemberMoveLeft");
		Button(root, "MemberRightButton", root, "OnMemberMoveRight");
		Button(root, "EvolutionOpenButton", root, "OnOpenEvolution");
		BackButtonIn(root);
		var members = Obj("Members", root);
		card.memberSelectItemHolder = Obj("MemberTabs", members, typeof(UIGrid)).AddComponent<MemberSelectItemHolder>();
		// One row of up to 20 tabs; the 160-unit cell width matches the selector's itemWidth
		// below, so one scroll step moves exactly one tab.
		CardsGrid(card.memberSelectItemHolder.gameObject, 20, 160, 60);
		// The path matches the [Prefab] attribute of MemberTabPrefab below.
		card.memberSelectItemHolder.itemPrefab = (GameObject)Resources.Load("Prefabs/Card/MemberSelectItem");
		card.memberSelector = CardsAt(Obj("MemberSelector", members), 0, 0, -10).AddComponent<NGUIExUIStepScroll>();
		card.memberSelector.itemWidth = 160f;
		card.memberSelector.dragThreashold = 40f;
		// The selector and the holder point at each other: the selector scrolls the holder's tabs,
		// and the holder reports to the selector.
		card.memberSelector.rootForBounds = root.GetComponent<UIRoot>();
		card.memberSelector.scrollItemParent = card.memberSelectItemHolder.gameObject;
		card.memberSelectItemHolder.scrollable = card.memberSelector;
		// Placed only now, after its tabs and selector exist, per the rule that a parent is placed
		// after its children.
		CardsAt(members, 0, 360);
		card.thumbCamera = Add<UIDraggableCamera>(root, "ThumbCamera");
		card.cardWindow = window;
		card.cardHolder = CardsAt(Obj("Cards", root, typeof(UIGrid)), -240, 240).AddComponent<CardHolder>();
		// Five 120-unit columns from the holder's x of -240 put the thumbnails at -240, -120, 0,
		// 120 and 240, centred on the screen.
		CardsGrid(card.cardHolder.gameObject, 5, 120, 120);
		card.cardHolder.cardPrefab = (GameObject)Resources.Load("Prefabs/Card/CardItem");
		// The thumbnails share the root's ThumbCamera, so dragging them scrolls that camera.
		card.cardHolder.draggableCamera = card.thumbCamera;
		var panel = Obj("Evolution", root);
		// The panel starts 900 below and slides into place in 0.3 s, reporting to the root, where
		// CardController receives the events.
		SlideIn(panel, 0.3f, -900f, root);
		// A 640 by 360 collider catches a card dropped onto the panel and tells the root.
		var drop = Obj("DropZone", panel, typeof(BoxCollider)).AddComponent<NGUIExTransportedImageReceiver>();
		drop.GetComponent<BoxCollider>().size = new Vector3(640f, 360f, 1f);
		drop.notifyTarget = root;
		card.baseCard = CardsAt(Obj("BaseCard", panel), -200, 40).AddComponent<BaseCard>();
		card.baseCard.cardImage = Add<UITexture>(card.baseCard.gameObject, "CardImage");
		card.baseCard.level = Label(card.baseCard.gameObject, "Level");
		card.baseCard.nextLevelExp = Add<UISlider>(card.baseCard.gameObject, "NextLevelExp");
		card.addingCardHolder = CardsAt(Obj("Materials", panel), -60, 40).AddComponent<AddingCardHolder>();
		// The array is sized to five before the loop fills each slot.
		card.addingCardHolder.cards = new AddingCard[5];
		for (int i = 0; i < 5; i++) {
			// Material slots step 70 apart: x offsets 0, 70, 140, 210 and 280 from the holder at
			// -60, so they run from -60 to 220.
			card.addingCardHolder.cards[i] = CardsAt(Obj("Material" + (i + 1), card.addingCardHolder.gameObject), 70 * i, 0).AddComponent<AddingCard>();
			Add<UITexture>(card.addingCardHolder.cards[i].gameObject, "Image");
		}
		card.evolutionButton = Activated(CardsAt(Button(panel, "EvolutionButton", root, "OnEvolution"), 200, -120));
		CardsAt(Button(panel, "ResetButton", root, "OnResetCards"), -200, -120);
		// Placed after all its children, as for the members block.
		CardsAt(panel, 0, -300);
		card.transporter = CardsAt(Obj("Transporter", root, typeof(UITexture)), 0, 0, -20).AddComponent<NGUIExImageTransporter>();
		card.transporter.uiRoot = root.GetComponent<UIRoot>();
		card.evolutionAnimationPrefab = (GameObject)Resources.Load("Prefabs/Card/ReinforceAnimation");
		// The two corners bound a 600 by 800 area centred on the screen, from (-300, 400) to (300,
		// -400).
		card.animationWindowTopLeft = CardsAt(Obj("AnimationWindowTopLeft", root), -300, 400).transform;
		card.animationWindowBottomRight = CardsAt(Obj("AnimationWindowBottomRight", root), 300, -400).transform;
		card.animationScreen = Obj("AnimationScreen", root).AddComponent<NGUIExUIScreen>();
		// The animation screen starts switched off.
		card.animationScreen.gameObject.SetActive(false);
		card.thumbnailLoader = Obj("ThumbnailLoader").AddComponent<BeatCachedAssetBundleLoader>();
		// CardDetail and Shop are the popup scenes this screen's ModalManager opens.
		Obj("ModalManager").AddComponent<ModalManager>().popupSceneName = new[] { "CardDetail", "Shop" };
		// Shown when the evolution panel has opened.
		card.tutorialInOpen = Tutorial(root, "tutorial_evolution");
		card.tutorialInOpen.showOnAwake = false;
	}

	/// <summary>
	/// A tile's 110-unit collider inside the 120-unit grid cell leaves a 10-unit gap between
	/// neighbouring tiles.
	/// </summary>
	[Prefab("Prefabs/Card/CardItem")]
	static GameObject CardItemPrefab()
	{
		GameObject tile = Button(null, "CardItem", null, "OnSelectCard");
		tile.GetComponent<BoxCollider>().size = new Vector3(110f, 110f, 1f);
		tile.AddComponent<UIButtonSound>();
		tile.AddComponent<NGUIExUIDragCamera>();
		var item = tile.AddComponent<CardItem>();
		var transportable = tile.AddComponent<NGUIExTransportable>();
		transportable.texture = Add<UITexture>(tile, "Thumb");
		// None in the prefab (the controller sets owned cards'): a switched-off one outside the tile stands for it.
		transportable.transporter = Obj("NoTransporter").AddComponent<NGUIExImageTransporter>();
		transportable.transporter.enabled = false;
		item.newNotice = Sprite(tile, "New", "card_new");
		item.grayout = Sprite(tile, "Grayout", "card_grayout");
		return tile;
	}

	/// <summary>
	/// A member tab: a 150 by 60 collider inside the 160 by 60 cells of the MemberTabs grid, with a
	/// label and a focus sprite.
	/// </summary>
	[Prefab("Prefabs/Card/MemberSelectItem")]
	static GameObject MemberTabPrefab()
	{
		var tab = Obj("MemberItem", null, typeof(BoxCollider), typeof(NGUIExUIStepScrollItem));
		tab.GetComponent<BoxCollider>().size = new Vector3(150f, 60f, 1f);
		var item = tab.AddComponent<MemberSelectItem>();
		item.label = Label(tab, "Label");
		item.focus = Sprite(tab, "Focus", "member_focus");
		item.activeColor = Color.white;
		// Inactive tabs are tinted mid-grey at full opacity.
		item.inactiveColor = new Color(0.5f, 0.5f, 0.5f, 1f);
		return tab;
	}

	/// <summary>
	/// The evolution animation that the Card scene loads by this path.
	/// </summary>
	[Prefab("Prefabs/Card/ReinforceAnimation")]
	static GameObject ReinforceAnimationPrefab()
	{
		var root = Obj("ReinforceAnimation");
		var controller = root.AddComponent<ReinforceAnimationController>();
		// The materials fly in one by one; JumpFrame(their count) skips to the finale at 1.6 s.
		var stage = Obj("Stage", root);
		var clip = new AnimationClip { name = "EvolutionCardMove", length = 2f };
		// Events fire at 0.3, 0.6, 0.9, 1.2 and 1.5 s with parameters 1 to 5, all before the 1.6 s
		// jump point and the clip's 2 s end.
		for (int i = 1; i <= 5; i++) clip.AddEvent(new AnimationEvent { time = 0.3f * i, functionName = "JumpFrame", intParameter = i });
		controller.targetAnimation = stage.AddComponent<Animation>();
		controller.targetAnimation.clip = clip;
		var steps = stage.AddComponent<AnimationController>();
		steps.jumpTime = 1.6f;
		steps.jumppableAnimations = new[] { controller.targetAnimation };
		controller.baseCard = Add<MeshRenderer>(stage, "BaseCard");
		// Five material textures, one for each of the Card scene's five material slots.
		controller.sozaiCards = new UITexture[5];
		for (int i = 0; i < 5; i++) controller.sozaiCards[i] = Add<UITexture>(stage, "Material" + (i + 1));
		controller.title = Label(root, "Title");
		controller.levelBefore = Label(root, "LevelBefore");
		controller.level = Label(root, "Level");
		controller.levelAfter = Label(Obj("After", root), "LevelAfter");
		controller.nextExp = Label(root, "NextExp");
		controller.nextExpBar = Add<UISlider>(root, "NextExpBar");
		controller.bonus = Label(root, "Bonus");
		controller.success = Sprite(root, "Success", "reinforce_success");
		controller.nextButton = Button(root, "NextButton", null, "OnCloseAnimation").GetComponent<UIButtonMessage>();
		Add<Camera>(root, "AnimationCamera").gameObject.AddComponent<UIViewport>();
		return root;
	}

	/// <summary>
	/// The card detail modal; it is one of the popup scenes named by the Card and Album scenes'
	/// ModalManagers.
	/// </summary>
	[Scene]
	static void CardDetail()
	{
		// The screen below stays on: the card box picks, reports errors and reloads while the detail is up.
		var root = Obj("CardDetail");
		root.AddComponent<ModalController>().disableParentOnShow = false;
		var detail = root.AddComponent<CardDetailController>();
		var camera = Add<Camera>(root, "Modal Camera");
		camera.orthographic = true;
		camera.orthographicSize = 1f;
		var window = Obj("Window", root);
		// The window rises from 960 below, the height of the default screen, in 0.2 s.
		SlideIn(window, 0.2f, -960f, root);
		// CardsAt returns the GameObject, so the texture is fetched back from it.
		detail.cardImage = CardsAt(Add<UITexture>(window, "CardImage").gameObject, 0, 80).GetComponent<UITexture>();
		detail.infoBox = Obj("InfoBox", window);
		detail.level = Label(detail.infoBox, "Level");
		detail.bonus = Label(detail.infoBox, "Bonus");
		detail.nextExp = Label(detail.infoBox, "NextExp");
		detail.nextExpBar = Add<UISlider>(detail.infoBox, "NextExpBar");
		detail.musicTitle = Label(detail.infoBox, "MusicTitle");
		// The favourite button starts at (-120, -380); its moveTo keeps that height and centres it
		// horizontally.
		detail.favoriteButton = CardsAt(Button(detail.infoBox, "SetMyCardButton", root, "OnSetMyCard"), -120, -380).AddComponent<NGUIExUIMove>();
		detail.favoriteButton.moveTo = new Vector3(0f, -380f, 0f);
		GameObject pick = CardsAt(Button(detail.infoBox, "EvolutionPickButton", root, "OnSetCardForEvolution"), 120, -380);
		detail.reinforceButton = pick.AddComponent<NGUIExSpriteChanger>();
		// Two sprite choices on the pick button: SetBase first, SetMaterial second.
		detail.reinforceButton.sprites = new[] { Sprite(pick, "SetBase", "btn_set_base"), Sprite(pick, "SetMaterial", "btn_set_material") };
		// This close button carries no UIButtonMessage; its CloseButton component handles the
		// click.
		Obj("CloseButton", window, typeof(BoxCollider), typeof(UIButton), typeof(CloseButton));
	}

	[Scene]
	static void Album()
	{
		GameObject root = UI();
		root.AddComponent<BeatSceneLogger>();
		var controller = root.AddComponent<AlbumController>();
		// One album row per line; each 280-unit row height matches the holder prefab's collider
		// height.
		var album = CardsAt(Obj("Album", root, typeof(UIGrid)), -240, 300).AddComponent<Album>();
		CardsGrid(album.gameObject, 1, 0, 280);
		album.cardHolderPrefab = (GameObject)Resources.Load("Prefabs/Album/AlbumCardHolder");
		// The chained assignment gives the album and the controller one shared camera.
		album.draggableCamera = controller.thumbCamera = Add<UIDraggableCamera>(root, "ThumbCamera");
		Button(root, "NameGroupButton", root, "OnSelectNameGroup");
		Button(root, "RankGroupButton", root, "OnSelectRankGroup");
		Button(root, "MusicGroupButton", root, "OnSelectMusicGroup");
		BackButtonIn(root);
		controller.thumbnailLoader = Obj("ThumbnailLoader").AddComponent<BeatCachedAssetBundleLoader>();
		// Only CardDetail pops up over the album.
		Obj("ModalManager").AddComponent<ModalManager>().popupSceneName = new[] { "CardDetail" };
	}

	/// <summary>
	/// An album row: a title, a grid of card buttons and the card template that AlbumCardHolder
	/// copies.
	/// </summary>
	[Prefab("Prefabs/Album/AlbumCardHolder")]
	static GameObject AlbumHolderPrefab()
	{
		var holder = Obj("AlbumCardHolder", null, typeof(BoxCollider), typeof(NGUIExUIDragCamera));
		holder.GetComponent<BoxCollider>().size = new Vector3(600f, 280f, 1f);
		Label(holder, "Title");
		// The row's cards sit 60 below its title, five per line in 120-unit cells.
		CardsGrid(CardsAt(Obj("Cards", holder, typeof(UIGrid)), 0, -60), 5, 120, 120);
		// The card template is created without a parent, so it stays outside the row's hierarchy.
		var cardPrefab = Button(null, "AlbumCard", null, "OnSelectCard");
		cardPrefab.GetComponent<BoxCollider>().size = new Vector3(110f, 110f, 1f);
		cardPrefab.AddComponent<AlbumCard>();
		cardPrefab.AddComponent<NGUIExThroughRaycastEvent>();
		Add<UITexture>(cardPrefab, "Thumb");
		holder.AddComponent<AlbumCardHolder>().cardPrefab = cardPrefab;
		return holder;
	}

	/// <summary>
	/// Sets the local position (z is 0 unless given) and returns the same object, so placement can
	/// be chained into an assignment.
	/// </summary>
	static GameObject CardsAt(GameObject go, float x, float y, float z = 0f)
	{
		go.transform.localPosition = new Vector3(x, y, z);
		return go;
	}

	/// <summary>
	/// The object must already carry a UIGrid, as every caller here gives it; this only sets the
	/// grid's layout values.
	/// </summary>
	static void CardsGrid(GameObject go, int perLine, float width, float height)
	{
		var grid = go.GetComponent<UIGrid>();
		grid.maxPerLine = perLine;
		grid.cellWidth = width;
		grid.cellHeight = height;
	}
}
