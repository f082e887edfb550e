using UnityEngine;

/// <summary>
/// ショップのモーダルを制御するコントローラー。
/// </summary>
public class ShopController : MonoBehaviour
{
	private int _shopId = ShopId.ExCard;

	// 購入でユーザー情報が変わったか
	public bool IsUpdateUserInfo { get; private set; }
	// 購入後に取得したユーザー情報
	public UserInfo UserInfo { get; private set; }

	public void SetShopId(int shopId)
	{
		_shopId = shopId;
	}
}
