/*
 * Base for scene controllers, exposing the scene's message box through a read-only property.
 */
using UnityEngine;

/// <summary>
/// 各シーンに配置されてるゲームオブジェクトがアタッチしていて、かつ、独自の処理が必要なときに扱うコントローラーの基底クラス
/// </summary>
public class SceneController : MonoBehaviour
{
    public NGUIExMessageBox messageBox;

    public NGUIExMessageBox MessageBox
    {
        get { return this.messageBox; }
    }
}
