/*
 * Fetches the message list from the server and builds one list entry per message from a prefab,
 * under a grid that is then repositioned. Each entry is wired to the drag camera and sends its
 * clicks to this object. A click stores the message id in prefs and loads the detail scene, which
 * reads that id back.
 */
using UnityEngine;
using System;

/// <summary>
/// メッセージコントローラ
/// </summary>
public class MessageController : SceneController
{
    /// <summary>
    ///  メッセージアイテムを格納するUIGridオブジェクト
    /// </summary>
    public NGUIExUIGrid itemHolder;

    /// <summary>
    ///  ドラッグ可能なカメラ
    /// </summary>
    public UIDraggableCamera draggableCamera;

    // メッセージリスト取得
    private MessageList.MessageInfo[] _messages;
    private MessageList.MessageInfo lastMessageInfo;

    /// <summary>
    ///  シーン開始時に実行されるメソッド
    /// </summary>
    private void Start()
    {
        BeatAPI.Instance.GetMessageList(GetMessageListCallback, false, true);
    }

    /// <summary>
    ///  メッセージリスト取得時に実行されるメソッド
    /// </summary>
    private void GetMessageListCallback(BeatAPIResponse response)
    {
		if (response.Success)
		{
            // 取得したメッセージリストを格納
            MessageList messageList = response as MessageList;
            // Kept in a field only for UpdateUI, which runs straight after.
            _messages = messageList.messages;
            UpdateUI();
        }
        else
        {
            BeatMessageBox.ShowError(response);
        }
    }

    /// <summary>
    ///  ユーザーインターフェイスを更新するメソッド
    /// </summary>
    private void UpdateUI()
    {
        // メッセージの数だけ直下のアイテムを生成してメッセージ情報を格納する
        UnityEngine.Object messageItem = Resources.Load("Prefabs/Item(Message)");
        foreach (MessageList.MessageInfo message in _messages)
        {
            GameObject item = Instantiate(messageItem) as GameObject;
            // The scale is reset to 1 after parenting, before the grid lays the entries out.
            item.transform.parent = itemHolder.transform;
            item.transform.localScale = new Vector3(1f, 1f, 1f);
            item.GetComponent<UIDragCamera>().draggableCamera = draggableCamera;
            // Routes each entry's button message to OnClickItem on this controller.
            item.GetComponent<UIButtonMessage>().target = this.gameObject;
            MessageItem messageComponent = item.GetComponent<MessageItem>();
            // Setting Opened also switches the entry's activator, so unopened messages show as
            // active.
            messageComponent.Opened = message.opened_flag == MessageList.MessageInfo.Opened;
            messageComponent.Message = message;
            UILabel body = BeatUtil.GetComponentByNameInChildren<UILabel>(item, "Label(Body)");
            UILabel date = BeatUtil.GetComponentByNameInChildren<UILabel>(item, "Label(Date)");
            UILabel sender = BeatUtil.GetComponentByNameInChildren<UILabel>(item, "Label(Sender)");
            body.text = body.Strip(message.message_body, '…');
            sender.text = message.message_title;
            date.text = message.published_time.ToPrettyDateString();
        }
        // Run once, after every entry has been added, so the grid lays them all out together.
        itemHolder.Reposition();
    }
    
    /// <summary>
    ///  アイテムがクリックされた時に実行されるメソッド
    /// </summary>
    /// <param name='sender'>
    ///  押下されたコントロール
    /// </param>
    private void OnClickItem(GameObject sender)
    {
        MessageItem item = sender.GetComponent<MessageItem>();
        // メッセージIDを保存して遷移
        BeatPrefs.SetOpeningMessageId(item.Message.message_id);
        Application.LoadLevel("MessageDetail");
    }
}
