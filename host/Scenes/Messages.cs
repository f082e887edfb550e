// The host's message scenes: the inbox (with its first-visit tutorial; its list frame, list start and scroll bar follow
// the layout and the list) and its item prefab, and one message with its present; back by the scene history.
using UnityEngine;

public static partial class SceneTable
{
	[Scene]
	static void Message()
	{
		GameObject root = UI();
		var inbox = Obj("Message", root, typeof(BeatSceneLogger));
		var controller = inbox.AddComponent<MessageController>();
		controller.draggableCamera = Add<UIDraggableCamera>(root, "MessageCamera");
		controller.itemHolder = Add<NGUIExUIGrid>(inbox, "Items");
		controller.itemHolder.cellHeight = 120f;
		controller.itemHolder.maxPerLine = 1;
		controller.itemHolder.transform.localPosition = new Vector3(0f, 300f, 0f);
		controller.itemHolder.gameObject.AddComponent<NGUIExUIPanelOffset>().offsetOnLongLayout = 88;
		var frame = Obj("ListFrame", inbox, typeof(UISprite)).AddComponent<NGUIExViewPortRect>();
		frame.GetComponent<UISprite>().spriteName = "message_list_frame";
		frame.topOnStandardLayout = frame.topOnLongLayout = -40;
		frame.heightOnStandardLayout = 720;
		frame.heightOnLongLayout = 896;
		frame.transform.localScale = new Vector3(600f, 720f, 1f);
		var bar = Obj("ScrollBar", inbox, typeof(UISprite)).AddComponent<NGUIExAutoFit>();
		bar.GetComponent<UISprite>().spriteName = "scroll_bar";
		bar.container = controller.itemHolder;
		bar.maxHeight = 720f;
		bar.draggableCamera = controller.draggableCamera;
		bar.transform.localPosition = new Vector3(290f, -40f, 0f);
		bar.transform.localScale = new Vector3(8f, 720f, 1f);
		BackButtonIn(inbox);
		Tutorial(root, "tutorial_message");
	}

	/// <summary>A scene's tutorial overlay: its image and the close button that asks whether to show it next time.</summary>
	static TutorialController Tutorial(GameObject root, string image)
	{
		var tutorial = Obj("Tutorial", root, typeof(TutorialController));
		Sprite(tutorial, "TutorialImage", image);
		Button(tutorial, "TutorialCloseButton", tutorial, "OnClose");
		return tutorial.GetComponent<TutorialController>();
	}

	[Prefab("Prefabs/Item(Message)")]
	static GameObject MessageItemPrefab()
	{
		var item = Obj("Item(Message)", null, typeof(BoxCollider), typeof(UIButton), typeof(NGUIExUIDragCamera));
		item.AddComponent<UIButtonMessage>().functionName = "OnClickItem";
		var message = item.AddComponent<MessageItem>();
		var mark = item.AddComponent<NGUIExUIActivator>();
		mark.spriteOnEnabled = Sprite(item, "NewMark", "icon_new");
		mark.spriteOnDisabled = Add<UISprite>(item, "OpenedMark");
		Label(item, "Label(Sender)");
		message.date = Label(item, "Label(Date)");
		message.body = Label(item, "Label(Body)");
		message.body.lineWidth = 20;
		return item;
	}

	[Scene]
	static void MessageDetail()
	{
		GameObject root = UI();
		var detail = Obj("MessageDetail", root, typeof(BeatSceneLogger));
		var controller = detail.AddComponent<MessageDetailController>();
		controller.messageLabel = Label(detail, "MessageLabel");
		controller.cardImage = Add<UITexture>(detail, "CardImage");
		controller.cardImage.transform.localScale = new Vector3(360f, 480f, 1f);
		controller.itemImage = Add<UITexture>(detail, "ItemImage");
		BackButtonIn(detail);
	}

	/// <summary>A BackButton: back through the scene history that the scenes' BeatSceneLoggers keep.</summary>
	static GameObject BackButtonIn(GameObject parent)
	{
		return Obj("BackButton", parent, typeof(BoxCollider), typeof(UIButton), typeof(BackButton));
	}
}
