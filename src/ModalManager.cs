/*
 * Loads each named popup scene additively, one after another, and keeps its root object in a list
 * whose index matches popupSceneName, so popups can be fetched or shown by name or index. Instance
 * points to the most recently awakened manager and is cleared when that manager is destroyed. A
 * popup can be found only after the caching coroutine has reached it. Before that, or for a scene
 * whose root has no ModalController, lookups return null.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// ダイアログ表示管理
/// </summary>
public class ModalManager : MonoBehaviour
{
	#region Properties

	public static ModalManager Instance { get; private set; }

	/// <summary>
	/// メインカメラ
	/// </summary>
	public GameObject MainCamera { get; private set; }

	/// <summary>
	/// キャッシュフラグ
	/// </summary>
	public bool caching = true;

	/// <summary>
	/// ポップアップシーンの一覧（呼び出し順序でindexが決まる）
	/// </summary>
	public string[] popupSceneName;

	#endregion

	#region Fields

	/// <summary>
	/// 複数のポップアップの管理
	/// </summary>
	private System.Collections.Generic.List<GameObject> _popups = new System.Collections.Generic.List<GameObject>();

	/// <summary>
	/// 初期化済みフラグ
	/// </summary>
	private bool _initialized = false;

	#endregion
	
	#region Unity methods

	private void Awake()
	{
		Instance = this;
		// Needs a camera tagged MainCamera to exist at Awake.
		MainCamera = Camera.main.gameObject;
	}

	private void OnDestroy()
	{
		Instance = null;
	}
	
	#endregion
	
	/// <summary>
	/// 初期化メソッド
	/// </summary>
	public void Initialize()
	{
		// Repeat calls return here, so caching starts at most once.
		if (_initialized)
		{
			return;
		}
		// With caching off, nothing is loaded, so _popups stays empty and every lookup returns
		// null.
		if (caching)
		{
			StartCoroutine(StartCaching());
		}
		_initialized = true;
	}

	/// <summary>
	/// アプリケーション内にダイアログのキャッシュを開始する処理
	/// </summary>
	private IEnumerator StartCaching()
	{
		foreach (string name in popupSceneName)
		{
			// Each scene is awaited before the next one starts, then polled every 0.1 seconds
			// until it reports done.
			AsyncOperation op = Application.LoadLevelAdditiveAsync(name);
			yield return op;
			while (!op.isDone)
			{
				yield return new WaitForSeconds(0.1f);
			}
			// The scene's root object is found by the scene's own name, so the two names must
			// match.
			GameObject obj = GameObject.Find(name);
			yield return new WaitForEndOfFrame();

			ModalController controller = obj.GetComponent<ModalController>();
			if (controller != null)
			{
				// A cached popup starts hidden until ShowModal enables it.
				controller.SetDisabled();
				_popups.Add(obj);
			}
			else
			{
				Destroy(obj);
				// The null placeholder keeps list indices aligned with popupSceneName.
				_popups.Add(null);
			}
		}
	}
	
	/// <summary>
	/// ポップアップ名からIndexを返す
	/// </summary>
	/// <param name="sceneName">シーン名</param>
	/// <returns>ポップアップIndex</returns>
	private int GetIndexBySceneName(string sceneName)
	{
		for (int i = 0; i < popupSceneName.Length; i++)
		{
			if (popupSceneName[i] == sceneName)
			{
				return i;
			}
		}
		// An unknown name gives -1, which ShowModal and GetModal reject as out of range.
		return -1;
	}
	
	/// <summary>
	/// ポップアップの表示
	/// </summary>
	/// <param name="sceneName">シーン名</param>
	/// <returns>ポップアップGameObject</returns>
	public GameObject ShowModal(string sceneName)
	{
		int index = GetIndexBySceneName(sceneName);
		return ShowModal(index);
	}
	
	/// <summary>
	/// ポップアップの表示
	/// </summary>
	/// <param name="index">ポップアップIndex</param>
	/// <returns>ポップアップGameObject</returns>
	public GameObject ShowModal(int index)
	{
		// An index past the loaded count also returns null, as happens while caching is still
		// running.
		if (index >= _popups.Count || index < 0)
		{
			return null;
		}
		
		GameObject obj = _popups[index];
		if (obj == null)
		{
			return null;
		}
		
		// Inactive children are searched as well, and only the first transition found is started.
		SATransition[] animations = obj.transform.GetComponentsInChildren<SATransition>(true);
		if (animations != null && animations.Length > 0)
		{
			animations[0].StartTransitionIn(0f);
		}
		if (caching && obj != null)
		{
			// This enable step runs only when caching is on.
			obj.GetComponent<ModalController>().SetEnabled();
		}
		return obj;
	}
	
	/// <summary>
	/// ポップアップGameObjectを取得
	/// </summary>
	/// <param name="sceneName">シーン名</param>
	/// <returns>ポップアップGameObject</returns>
	public GameObject GetModal(string sceneName)
	{
		int index = GetIndexBySceneName(sceneName);
		return GetModal(index);
	}
	
	/// <summary>
	/// ポップアップGameObjectを取得
	/// </summary>
	/// <param name="index">ポップアップIndex</param>
	/// <returns>ポップアップGameObject</returns>
	public GameObject GetModal(int index)
	{
		if (index >= _popups.Count || index < 0)
		{
			return null;
		}
		
		return _popups[index];
	}
}
