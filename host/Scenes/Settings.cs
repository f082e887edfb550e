// The host's Setting scene and the scenes it leads to: Restore info and the web pages; back by the scene history.
using UnityEngine;

public static partial class SceneTable
{
	[Scene]
	static void Setting()
	{
		GameObject root = UI();
		var setting = Obj("Setting", root, typeof(BeatSceneLogger), typeof(SettingFPS));
		setting.AddComponent<SettingController>().invitationId = Label(setting, "InvitationId");
		Button(setting, "InvitationMailButton", setting, "OnShowInvitationMail");
		Button(setting, "InquiryMailButton", setting, "OnShowInquiryMail");
		Button(setting, "RestoreButton", setting, "OnShowRestore");
		Button(setting, "HelpButton", setting, "OnShowHelp");
		Button(setting, "FaqButton", setting, "OnShowFAQ");
		Button(setting, "LawButton", setting, "OnShowLaw");
		Button(setting, "PolicyButton", setting, "OnShowPolicy");
		var volume = Obj("VolumeSlider", setting, typeof(UISlider), typeof(VolumeSlider)).GetComponent<VolumeSlider>();
		volume.indicator = Add<NGUIExExclusiveIndicatorController>(volume.gameObject, "Sound");
		var sound = Add<NGUIExIndicator>(volume.indicator.gameObject, "SoundIndicator");
		sound.indicatorOn = Sprite(sound.gameObject, "SoundOn", "icon_sound_on").gameObject;
		volume.indicator.indicators = new[] { sound };
		BackButtonIn(setting);
	}

	[Scene]
	static void Restore()
	{
		GameObject root = UI();
		var restore = Obj("Restore", root, typeof(BeatSceneLogger));
		var controller = restore.AddComponent<RestoreController>();
		controller.userId = Label(restore, "UserId");
		controller.password = Label(restore, "Password");
		Button(restore, "RestoreMailButton", restore, "OnShowRestoreMail");
		BackButtonIn(restore);
	}

	[Scene] static void Help() { WebPageScene("Help", "help"); }
	[Scene] static void Faq() { WebPageScene("Faq", "faq"); }
	[Scene] static void Syoutori() { WebPageScene("Syoutori", "syoutori"); }
	[Scene] static void UserPolicy() { WebPageScene("UserPolicy", "userpolicy"); }

	/// <summary>A page of the server in a web view fitted to a 600x760 rectangle (176 taller on a tall screen), with a back button.</summary>
	static void WebPageScene(string scene, string page)
	{
		var go = Obj(scene, UI(), typeof(BeatSceneLogger));
		WebPage(go, page, 600f, 760f).autoExtendOnLongLayout = true;
		BackButtonIn(go);
	}
}
