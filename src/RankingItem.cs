/*
 * Holds the labels, thumbnail and optional sprites of one row in a user or song ranking list and
 * switches their tint between the configured labelsColor and white.
 */
using UnityEngine;

/// <summary>
/// ユーザー別・楽曲別ランキングの一覧の要素を制御するスクリプト
/// </summary>
public class RankingItem : MonoBehaviour
{
    public UILabel nicknameLabel;
    public UILabel levelLabel;
    public UILabel rankLabel;
    public UILabel cardLevelLabel;
    public UILabel scoreLabel;
    public UITexture thumbnail;
    /// <summary>
    /// Optional sprites that are tinted along with the labels; when this array is null only the
    /// five labels change colour.
    /// </summary>
    public UISprite[] changeColorTargets;
    /// <summary>
    /// Highlight tint applied by SetLabelsColorOn; SetLabelsColorOff ignores it and uses white.
    /// </summary>
    public Color32 labelsColor;

    // 文字の見た目設定
    public void SetLabelsColorOn()
    {
        // Only the sprite array is null-checked, so all five labels must be assigned in the prefab
        // or the assignments below throw.
        if (changeColorTargets != null)
        {
            foreach (UISprite target in changeColorTargets)
            {
                target.color = labelsColor;
            }
        }
        
        nicknameLabel.color = labelsColor;
        levelLabel.color = labelsColor;
        rankLabel.color = labelsColor;
        cardLevelLabel.color = labelsColor;
        scoreLabel.color = labelsColor;
    }
    
    /// <summary>
    /// Undoes SetLabelsColorOn by setting the same sprites and labels to white.
    /// </summary>
    public void SetLabelsColorOff()
    {
        if (changeColorTargets != null)
        {
            foreach (UISprite target in changeColorTargets)
            {
                target.color = Color.white;
            }
        }
        
        nicknameLabel.color = Color.white;
        levelLabel.color = Color.white;
        rankLabel.color = Color.white;
        cardLevelLabel.color = Color.white;
        scoreLabel.color = Color.white;
    }
}
