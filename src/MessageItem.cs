/*
 * Holds one message entry's data and its opened state. Setting Opened also turns the entry's
 * activator on for unopened messages and off for opened ones, when the entry has one.
 */
using UnityEngine;

/// <summary>
///  メッセージ一覧の1アイテム
/// </summary>
public class MessageItem : MonoBehaviour
{
    public UILabel body;
    public UILabel date;

    private bool _opened;

    /// <summary>
    ///  メッセージ情報
    /// </summary>
    public MessageList.MessageInfo Message { get; set; }

    /// <summary>
    ///  開封済みフラグ（未開封ならアクティブ表示）
    /// </summary>
    public bool Opened
    {
        get
        {
            return _opened;
        }
        set
        {
            // The field is set first, so the getter matches even when there is no activator.
            _opened = value;
            NGUIExUIActivator activator = GetComponent<NGUIExUIActivator>();
            if (activator != null)
            {
                activator.Activate(!_opened);
            }
        }
    }
}
