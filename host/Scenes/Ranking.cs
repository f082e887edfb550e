// The host's ranking modals (RankingMusicList, RankingDetail) and their row prefabs.
using UnityEngine;

public static partial class SceneTable
{
	[Scene]
	static void RankingMusicList()
	{
		GameObject panel;
		// panel comes back through the out parameter. The list parts hang under it, while the
		// controller sits on the root.
		GameObject root = RankingModal("RankingMusicList", "RankingListPanel", out panel);
		var c = root.AddComponent<RankingMusicController>();
		c.draggableCamera = Add<UIDraggableCamera>(panel, "ListCamera");
		c.itemHolder = RankingGrid(panel, "ItemHolder");
		Button(panel, "SortScoreButton", root, "OnSortScore");
		Button(panel, "SortNameButton", root, "OnSortAlphabetic");
		Button(panel, "SortReleaseButton", root, "OnSortReleaseTime");
		Obj("ListCloseButton", panel, typeof(BoxCollider), typeof(UIButton), typeof(CloseButton));
	}

	[Scene]
	static void RankingDetail()
	{
		GameObject panel;
		GameObject root = RankingModal("RankingDetail", "RankingDetailPanel", out panel);
		var c = root.AddComponent<RankingMusicDetailController>();
		c.title = ScrollLabel(panel, "MusicTitle");
		c.topRankingDraggableCamera = Add<UIDraggableCamera>(panel, "TopCamera");
		c.topRankingItemHolder = RankingGrid(panel, "TopRanking");
		c.userRankingDraggableCamera = Add<UIDraggableCamera>(panel, "UserCamera");
		c.userRankingItemHolder = RankingGrid(panel, "UserRanking");
		Button(panel, "TodayButton", root, "OnSortToday");
		Button(panel, "WeekButton", root, "OnSortWeek");
		Button(panel, "MonthButton", root, "OnSortMonth");
		c.backButton = BackButtonIn(panel);
		var back = c.backButton.GetComponent<BackButton>();
		// Back returns to the RankingMusicList modal rather than leaving. The name must match that
		// scene method.
		back.isBackToPreviousModal = true;
		back.previousModalName = "RankingMusicList";
		Obj("DetailCloseButton", panel, typeof(BoxCollider), typeof(UIButton), typeof(CloseButton));
	}

	[Prefab("Prefabs/Ranking/Item(RankingList)")]
	static GameObject RankingListRow()
	{
		// Music list rows are buttons that send OnClickItem, and each also carries the drag-camera
		// component that the ranking rows have.
		var row = Obj("Item(RankingList)", null, typeof(BoxCollider), typeof(UIButton), typeof(NGUIExUIDragCamera));
		row.AddComponent<UIButtonMessage>().functionName = "OnClickItem";
		var item = row.AddComponent<RankingListItem>();
		item.titleLabel = Label(row, "Title");
		item.scoreLabel = Label(row, "Score");
		item.thumbnail = Add<UITexture>(row, "Thumbnail");
		return row;
	}

	[Prefab("Prefabs/Ranking/Item(Ranking)")]
	static GameObject RankingRow()
	{
		// Unlike the music list rows, these rows carry no UIButton or click message.
		var row = Obj("Item(Ranking)", null, typeof(BoxCollider), typeof(NGUIExUIDragCamera));
		var item = row.AddComponent<RankingItem>();
		item.changeColorTargets = new[] { Sprite(row, "Frame", "ranking_frame") };
		item.rankLabel = Label(row, "Rank");
		item.nicknameLabel = Label(row, "Nickname");
		item.levelLabel = Label(row, "Level");
		item.cardLevelLabel = Label(row, "CardLevel");
		item.scoreLabel = Label(row, "Score");
		item.thumbnail = Add<UITexture>(row, "Thumbnail");
		// The row's labels get the opaque colour (255, 210, 0).
		item.labelsColor = new Color32(255, 210, 0, 255);
		return row;
	}

	// A modal scene's root: named as the scene, its own UI (an untagged "Modal Camera", loading, message box),
	// a ModalController, and a panel (given back in panel) that slides in from below, reporting to the root.
	static GameObject RankingModal(string name, string panelName, out GameObject panel)
	{
		GameObject root = UI(name);
		root.AddComponent<ModalController>();
		// This takes the first Camera under the root, renames it and clears its tag. Camera.main
		// looks up the MainCamera tag, so clearing it keeps Camera.main from returning this
		// modal's camera.
		Camera camera = root.GetComponentInChildren<Camera>();
		camera.name = "Modal Camera";
		camera.tag = "Untagged";
		// panel is assigned inside the argument, so the out parameter is set before SlideIn runs.
		// -960 is one full 960-unit design height.
		SlideIn(panel = Obj(panelName, root), 0.4f, -960f, root);
		return root;
	}

	static UIGrid RankingGrid(GameObject parent, string name)
	{
		var grid = Add<UIGrid>(parent, name);
		// A cellHeight of 100 sets the row pitch when the grid lays out vertically, putting row 3
		// at 300 from row 0.
		grid.cellHeight = 100f;
		return grid;
	}
}
