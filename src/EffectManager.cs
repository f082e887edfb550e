/*
 * Plays Xffect particle effects as children of one camera and pools their instances so they can be
 * reused. It is a single scene-surviving instance; later copies destroy themselves in Awake.
 * Effects are found either by name under Resources/Prefabs/EffectData or from a prefab object.
 * Both kinds share one dictionary of instance lists keyed by name. GetObject returns an inactive
 * pooled instance or creates one through AddObject, and PlayEffect positions and starts it. Every
 * cacheDestroyInterval frames, ClearCache destroys whatever instances are inactive.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class EffectManager : MonoBehaviour
{
	//エフェクトインスタンスを生成するカメラ
	public Camera gameObject_Camera;

	static EffectManager instance;
	public static EffectManager Instance
	{
		get
		{
			return instance;
		}
	}

	Dictionary<string, ArrayList> ObjectDic; //オブジェクト辞書
	private int CacheCounter;                                //キャッシュ削除カウンター

	public int cacheDestroyInterval = 1500;                 //キャッシュ削除感覚（フレーム）

	void Awake()
	{
		// A second manager, for example one from reloading the starting scene, removes its own
		// object so that Instance keeps the first one.
		if (instance != null)
		{
			Destroy(gameObject);
		}
		else
		{
			instance = this;
			DontDestroyOnLoad(gameObject);
			ObjectDic = new Dictionary<string, ArrayList>();
		}

	}

	void Start()
	{
		CacheCounter = 0;
	}

	void Update()
	{
		// The counter wraps at cacheDestroyInterval, so with 1500 the cache is cleared once every
		// 1500 frames. A value of 0 makes the modulo throw.
		CacheCounter = (CacheCounter + 1) % cacheDestroyInterval;

		//キャッシュ削除
		if (CacheCounter == 0)
		{
			ClearCache();
		}
	}

	//エフェクト再生
	//エフェクト名をResources/Prefabs/EffectData
	public void PlayEffect(string effectName, Vector3 pos)
	{
		GameObject effect = GetObject(effectName);

		// Parenting to the camera makes the effect follow the camera afterwards.
		effect.transform.parent = gameObject_Camera.gameObject.transform;

		XffectComponent xffect = effect.GetComponent<XffectComponent>();
		xffect.SetEmitPosition(pos);
		xffect.Reset();
		xffect.Active();
	}

	//エフェクト再生
	//エフェクト名をResources/Prefabs/EffectData
	public void PlayEffectFromScreenPoint(string effectName, Vector3 pos)
	{
		PlayEffect(effectName, gameObject_Camera.ScreenToWorldPoint(pos));
	}

	//エフェクト再生
	//エフェクト名をResources/Prefabs/EffectData
	public void PlayEffectFromOtherCamera(string effectName, Vector3 pos,Camera camera)
	{
		Debug.Log("EFF" + camera.WorldToScreenPoint(pos));
		// The world point is turned into a screen point of the other camera, and the screen x, y
		// and depth are read back through this manager's camera. This places the effect where that
		// object appears on screen.
		PlayEffect(effectName, gameObject_Camera.ScreenToWorldPoint(camera.WorldToScreenPoint(pos)));
	}

	/// <summary>
	/// キャッシュからのエフェクトを返却
	/// </summary>
	GameObject GetObject(string name)
	{
		if (!ObjectDic.ContainsKey(name))
		{
			ObjectDic[name] = new ArrayList();
			return AddObject(name);
		}
		else
		{
			ArrayList ObjList = ObjectDic[name];
			if (ObjList == null)
			{
				Debug.LogError(name + ": cache doesnt exist!");
				return null;
			}

			// Only this path calls SetActive(true) on a pooled instance. Instances created by
			// AddObject come back still inactive.
			foreach (GameObject obj in ObjList)
			{
				if (obj.activeInHierarchy == false)
				{
					obj.SetActive(true);
					return obj;
				}
			}
			return AddObject(name);
		}
	}

	/// <summary>
	/// オブジェクトの追加
	/// </summary>
	GameObject AddObject(string name)
	{
		// New instances are stored under the name key before being deactivated. That key's list
		// must already exist, which GetObject ensures.
		GameObject newEffect = Instantiate(Resources.Load("Prefabs/EffectData/" + name)) as GameObject;

		ObjectDic[name].Add(newEffect);
		newEffect.SetActive(false);

		XffectComponent xffect = newEffect.GetComponent<XffectComponent>();
		if (xffect != null)
		{
			xffect.Initialize();
		}

		return newEffect;
	}

	/// <summary>
	/// GameObject指定でエフェクト再生
	/// インスタンスは再利用され、同じインスタンスが複数再生されることはない
	/// </summary>
	/// <param name="effect">再生したいゲームオブジェクト</param>
	/// <param name="pos">カメラ視点からの再生座標</param>
	/// <param name="reverseX">Xオフセット方向を反転させる。Defaultはfalse</param>
	/// <param name="sizeRatio">エフェクトのサイズ割合。Defaultは1</param>
	public XffectComponent PlayEffect(GameObject effect, Vector3 pos, bool reverseX = false, float sizeRatio = 1)
	{
		GameObject obj;
		bool reused;
		// The result is true only when an idle pooled instance was picked rather than a new one
		// created.
		reused = GetObject(effect, out obj);

		obj.transform.parent = gameObject_Camera.gameObject.transform;

		XffectComponent xffect = obj.GetComponent<XffectComponent>();
		xffect.SetEmitPosition(pos);
		xffect.Active();

		EffectLayer[] layers = xffect.GetComponentsInChildren<EffectLayer>();

		// A reused instance may have been mirrored before: the sign is set on every play.
		float signX = reverseX ? -1f : 1f;
		foreach (EffectLayer layer in layers)
		{
			layer.OriScaleXMax = signX * Mathf.Abs(layer.OriScaleXMax);
			layer.OriScaleXMin = signX * Mathf.Abs(layer.OriScaleXMin);
		}

		//スケール変更処理
		if (!reused && sizeRatio != 1)
		{
			foreach (EffectLayer layer in layers)
			{
				layer.OriScaleXMax = layer.OriScaleXMax * sizeRatio;
				layer.OriScaleXMin = layer.OriScaleXMin * sizeRatio;
				layer.OriScaleYMax = layer.OriScaleYMax * sizeRatio;
				layer.OriScaleYMin = layer.OriScaleYMin * sizeRatio;


			}
		}

		return xffect;
	}

	/// <summary>
	/// GameObject指定でエフェクト再生
	/// エフェクト再生の位置はスクリーン座標
	/// インスタンスは再利用され、同じインスタンスが複数再生されることはない
	/// </summary>
	/// <param name="effect">再生したいゲームオブジェクト</param>
	/// <param name="pos">カメラ視点からの再生座標</param>
	public XffectComponent PlayEffectFromScreenPoint(GameObject effect, Vector3 pos)
	{
		return PlayEffect(effect, gameObject_Camera.ScreenToWorldPoint(pos));
	}

	/// <summary>
	/// GameObject指定でエフェクト再生
	/// エフェクトは仮想的な異なるカメラを介して再生される
	/// カメラ外部のオブジェクトにエフェクトを出す為の実装
	/// インスタンスは再利用され、同じインスタンスが複数再生されることはない
	/// </summary>
	/// <param name="effect">再生したいゲームオブジェクト</param>
	/// <param name="pos">内部カメラ視点からの再生座標</param>
	/// <param name="camera">外部カメラ視点</param>
	public XffectComponent PlayEffectFromOtherCamera(GameObject effect, Vector3 pos, Camera camera)
	{
		Debug.Log("EFF" + camera.WorldToScreenPoint(pos));
		return PlayEffect(effect, gameObject_Camera.ScreenToWorldPoint(camera.WorldToScreenPoint(pos)));
	}


	/// <summary>
	/// GameObject指定でエフェクトインスタンスを取得
	/// インスタンスは再利用される
	/// 
	/// 通常は２つ以上のエフェクトインスタンスが生成されることはない、
	/// だが、一度もPlayされていないインスタンスの場合、２つのインスタンスが生成される可能性がある、
	/// これはObjectManagerからそのインスタンスの生成数を見るとわかりやすい
	/// </summary>
	bool GetObject(GameObject effect, out GameObject newEffect)
	{
		if (!ObjectDic.ContainsKey(effect.name))
		{
			ObjectDic[effect.name] = new ArrayList();
			newEffect = AddObject(effect);
			return false;
		}
		else
		{
			ArrayList ObjList = ObjectDic[effect.name];
			if (ObjList == null)
			{
				Debug.LogError(effect.name + ": cache doesnt exist!");
				newEffect = null;
				return false;
			}

			// Unlike GetObject(string), this returns the idle instance without activating it.
			foreach (GameObject obj in ObjList)
			{
				if (obj.activeInHierarchy == false)
				{
					newEffect = obj;
					return true;
				}
			}
			newEffect = AddObject(effect);
			return false;
		}
	}

	/// <summary>
	/// GameObject指定でオブジェクトの追加
	/// </summary>
	GameObject AddObject(GameObject effect)
	{
		GameObject newEffect = Instantiate(effect) as GameObject;

		// The list is keyed by the prefab's name, not by the clone's, so later lookups through
		// effect.name find it.
		ObjectDic[effect.name].Add(newEffect);
		newEffect.SetActive(false);


		XffectComponent xffect = newEffect.GetComponent<XffectComponent>();
		if (xffect != null)
		{
			xffect.Initialize();
		}

		return newEffect;

	}

	/// <summary>
	/// エフェクトインスタンスキャッシュを削除し、メモリを解放させる
	/// </summary>
	public void ClearCache()
	{
		foreach (KeyValuePair<string, ArrayList> pair in ObjectDic)
		{
			// Walking backwards keeps the indices still to be visited valid while items are
			// removed.
			for (int i = pair.Value.Count - 1; i >= 0; i--)
			{
				GameObject cachedEffect = (GameObject)pair.Value[i];
				if (cachedEffect.activeInHierarchy == false)
				{
					pair.Value.Remove(cachedEffect);
					Destroy(cachedEffect);
				}
			}
		}
	}

}
