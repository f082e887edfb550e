using UnityEngine;

/// <summary>
/// 同じオブジェクトのUIInputに空白以外の文字が入力されているか。
/// </summary>
public class NGUIExUIInputValidator : MonoBehaviour
{
	public bool valid
	{
		get {
			UIInput input = GetComponent<UIInput>();
			return input != null && !string.IsNullOrEmpty(input.text) && input.text.Trim().Length > 0;
		}
	}
}
