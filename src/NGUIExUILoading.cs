/*
 * Keeps a stack of enabled loading panels; static calls show the most recent one and close the
 * most recent shown one. A panel is shown by moving it to showPosition and hidden by moving it
 * back to its Awake position, so IsPanelShow just compares positions. Showing disables the
 * configured objects and closing re-enables them unless NGUIExMessageBox.IsShow is true. A forced
 * show sets _force, after which only a forced call can show or close that panel again.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class NGUIExUILoading : MonoBehaviour
{
	public GameObject disableOnShow;
	//複数を殺す場合(旧UILoadingとの互換モードです)
	public GameObject[] disablesOnShow;
	public UISprite tipsFrame;
	public UILabel tips;
	
	
	private Vector3 _originPosition;
	public Vector3 showPosition = new Vector3(0,0,-10);
	
	static List<NGUIExUILoading> instances = new List<NGUIExUILoading>();

	public static NGUIExUILoading Instance
	{
		get
		{
			int count = instances.Count;
			if (count == 0) return null;
			
			// The last enabled instance is used; OnEnable adds, OnDisable and OnDestroy remove,
			// and the setter ignores duplicates.
			return instances[count - 1];
		}
		private set
		{
			if (!instances.Contains(value))
				instances.Add(value);
		}
	}
	
	
	void Awake()
	{
		_originPosition = this.transform.localPosition;
		// Returns early unless the object already starts at showPosition, in which case it is
		// moved away and the tips hidden.
		ClosePanel(true);
	}

	void OnEnable() { Instance = this; }
	void OnDisable() { instances.Remove(this); }
	void OnDestroy() { instances.Remove(this); }
	
	/// <summary>
	/// 表示。
	/// </summary>
	public static void Show(bool force = false)
	{
		if(Instance != null){
			Instance.ShowPanel(force);
		}
	}
	
	/// <summary>
	/// ロードコメントを表示して表示。
	/// </summary>
	public static void ShowWithTips(string tipsText, bool force = false)
	{
		if(Instance != null){
			Instance.ShowPanelWithTips(tipsText, force);
		}
	}
	
	/// <summary>
	/// 消して表示しないように。表示中のうち最後に登録されたものを消す(読み込み直後のモーダルのものではなく)。
	/// </summary>
	public static void Close(bool force = false)
	{
		// This closes the last panel that is actually shown, which may differ from Instance.
		NGUIExUILoading shown = instances.LastOrDefault(loading => loading.IsPanelShow);
		if(shown != null){
			shown.ClosePanel(force);
		}
	}
	
	void EnableTips(bool enabled)
	{
		tips.gameObject.SetActive(enabled);
		tipsFrame.gameObject.SetActive(enabled);
	}
	
	bool IsPanelTipsEnabled
	{
		get{ return tips.gameObject.activeSelf; }
	}

	bool IsPanelShow
	{
		get{ return transform.localPosition == showPosition; }
	}

	/// <summary>
	/// 表示中かどうか
	/// </summary>
	public static bool IsTipsEnabled
	{
		get{ return Instance ? Instance.IsPanelTipsEnabled : false; }
	}
	
	/// <summary>
	/// 表示
	/// </summary>
	public void ShowPanelWithTips(string tipsText, bool force = false)
	{
		EnableTips(true);
		
		// Spaces become no-break spaces and literal backslash-n pairs become line breaks.
		if(!string.IsNullOrEmpty(tipsText))
	        tips.text = tipsText.Replace(' ','\u00A0').Replace("\\n", "\n");
		else
			tips.text = string.Empty;
		
		ShowPanel(force);
	}
	/// <summary>
	/// 表示
	/// </summary>
	public void ShowPanel(bool force = false)
	{
		// An inactive panel ignores the call, leaving _force and the other objects unchanged.
		if(!this.gameObject.activeInHierarchy){
			return;
		}

		if(_force && !force){
			return;
		}
		
		if(disableOnShow != null){
			disableOnShow.SetActive(false);
		}

		if(disablesOnShow != null){
			foreach(GameObject controlObj in disablesOnShow){
				controlObj.SetActive(false);
			}
		}
		
		_force = force;

		transform.localPosition = showPosition;
	}
	/// <summary>
	/// 非表示
	/// </summary>
	public void ClosePanel(bool force = false)
	{
		if(_force && !force){
			return;
		}

		if(!IsPanelShow){
			return;
		}


		transform.localPosition = _originPosition;
		_force = false;

		if(!NGUIExMessageBox.IsShow){
			if(disableOnShow != null){
				disableOnShow.SetActive(true);
			}
			if(disablesOnShow != null){
				foreach(GameObject controlObj in disablesOnShow){
					controlObj.SetActive(true);
				}
			}
		}

		EnableTips(false);
	}

	private bool _force = false;

	/// <summary>
	/// 表示中かどうか
	/// </summary>
	public static bool IsShow
	{
		get{ return Instance != null ? Instance.IsPanelShow : false; }
	}
}
