// The host's debug scenes: MainMenu (SimpleMenu, the two songs of the Resources fallbacks), EffectTest (the effect viewer
// over PlayBeat's effects), StreamingAudio (a song streamed from the server) and Inventory (NGUI's inventory example:
// equipped items, a random item, equipment slots).
using System.Linq;
using UnityEngine;

public static partial class SceneTable
{
	[Scene]
	static void MainMenu()
	{
		var page = Obj("MainMenu", UI());
		var menu = page.AddComponent<SimpleMenu>();
		menu.fadeOut = Obj("fadeout", null, typeof(fadeOut)).GetComponent<fadeOut>();
		menu.fadeOut.nextLevel = "PlayBeat";
		menu.fadeOut.hideObj = page;
		var songs = Label(page, "Songs", "SONG").gameObject;
		for (int i = 0; i < 2; i++) Label(Button(songs, i.ToString(), page, "OnMusicSelect"), "Name", i == 0 ? "EXILE_PRIDE" : "TellYourWorld");
		var levels = Label(page, "Difficulty", "DIFFICULTY").gameObject;
		for (int i = 0; i < 3; i++) Label(Button(levels, i.ToString(), page, "OnDifficultCheck"), "Name", new[] { "EASY", "NORMAL", "HARD" }[i]);
		menu.m_SliderObject = Add<UISlider>(page, "HiSpeedSlider");
		menu.m_SliderObject.eventReceiver = page;
		menu.m_SliderObject.functionName = "OnHiSpeedSliderChange";
		menu.m_SliderNumLabel = Label(page, "HiSpeedLabel");
		Button(page, "PlayButton", page, "OnPlay");
		Button(page, "MenuButton", page, "OnMenu");
	}

	// Effects that end by themselves; the viewer's effect camera sees the 640x960 screen as PlayBeat's does.
	[Scene]
	static void EffectTest()
	{
		var page = Obj("EffectTest", UI());
		var test = page.AddComponent<EffectTest>();
		(test.__EffectManager = Effects()).gameObject_Camera.enabled = false;
		test.effectData = new[] { "Shot_Excellent", "Shot_Good", "Release_Excellent", "Flick_Excellent", "JudgeBox", "Lane_Excellent", "Fever_Full", "Fever_Touch" }.Select(BeatEffect).ToArray();
		Button(page, "EffectTestModeButton", page, "OnEffectTestMode");
		(test.__SelectEffectLabel = Label(page, "SelectEffectLabel")).gameObject.SetActive(false);
		(test.__UPCursor = Button(page, "UPCursor", page, "SelectUp")).SetActive(false);
		(test.__DOWNCursor = Button(page, "DOWNCursor", page, "SelectDown")).SetActive(false);
	}

	// The streaming player of its own URL (the server's musics/audio answers song 1 as WAV), replaying when the song ends.
	[Scene]
	static void StreamingAudio()
	{
		var page = Obj("StreamingAudio", UI(), typeof(AudioSource));
		page.GetComponent<AudioSource>().playOnAwake = false;
		var player = page.AddComponent<SAStreamingAudio>();
		player.audioType = AudioType.WAV;
		player.loop = true;
		Button(page, "PlayButton", page, "Play");
	}

	// Database 1: a weapon, two shields and a helmet; the player starts with the sword and the helmet (ids 65536 + id16).
	[Scene]
	static void Inventory()
	{
		GameObject root = UI();
		var db = Obj("ItemDatabase", root).AddComponent<InvDatabase>();
		db.databaseID = 1;
		db.items.Add(new InvBaseItem { id16 = 1, name = "Sword", slot = InvBaseItem.Slot.Weapon, iconName = "sword" });
		db.items.Add(new InvBaseItem { id16 = 2, name = "Buckler", slot = InvBaseItem.Slot.Shield, iconName = "buckler" });
		db.items.Add(new InvBaseItem { id16 = 3, name = "Tower Shield", slot = InvBaseItem.Slot.Shield, iconName = "tower_shield", minItemLevel = 10, maxItemLevel = 20 });
		db.items.Add(new InvBaseItem { id16 = 4, name = "Helmet", slot = InvBaseItem.Slot.Head, iconName = "helmet" });
		var player = Obj("Player", root);
		var equipment = player.AddComponent<InvEquipment>();
		player.AddComponent<EquipItems>().itemIDs = new[] { 65537, 65540 };
		Obj("EquipRandomButton", root, typeof(BoxCollider), typeof(UIButton)).AddComponent<EquipRandomItem>().equipment = equipment;
		foreach (InvBaseItem.Slot slot in new[] { InvBaseItem.Slot.Weapon, InvBaseItem.Slot.Shield, InvBaseItem.Slot.Head }) {
			var ui = Obj(slot + "Slot", root, typeof(BoxCollider), typeof(UIButton)).AddComponent<UIEquipmentSlot>();
			ui.equipment = equipment;
			ui.slot = slot;
			ui.icon = Add<UISprite>(ui.gameObject, "Icon");
			ui.label = Label(ui.gameObject, "Label");
		}
	}
}
