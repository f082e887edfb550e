// The host's scenes of the start: Title, Introduction, Agreement and Registration.
using UnityEngine;

public static partial class SceneTable
{
	[Scene]
	static void Title()
	{
		var title = Obj("Title", UI());
		var controller = title.AddComponent<TitleController>();
		controller.jacketImage = Add<UITexture>(title, "JacketImage");
		Button(title, "StartButton", title, "OnStart");
	}

	[Scene]
	static void Introduction()
	{
		var intro = Obj("Introduction", UI());
		intro.AddComponent<IntroductionController>();
		Button(intro, "StartButton", intro, "OnStart");
	}

	[Scene]
	static void Agreement()
	{
		var agreement = Obj("Agreement", UI());
		agreement.AddComponent<AgreementController>();
		Button(agreement, "AgreeButton", agreement, "OnAgree");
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
