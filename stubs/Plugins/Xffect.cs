// Stand-in for the Xffect particle plug-in: an effect is shown while its layers play, then hides itself.
using UnityEngine;

// One emitter layer; it plays for duration seconds, or until the effect is deactivated when duration < 0.
public class EffectLayer : MonoBehaviour
{
	public float duration = 1f;
	public float OriScaleXMin = 1f;
	public float OriScaleXMax = 1f;
	public float OriScaleYMin = 1f;
	public float OriScaleYMax = 1f;
}

public class XffectComponent : MonoBehaviour
{
	EffectLayer[] mLayers;
	float mElapsed;
	bool mPlaying;

	public void Initialize() { mLayers = GetComponentsInChildren<EffectLayer>(true); }

	public void SetEmitPosition(Vector3 pos)
	{
		transform.position = pos;
	}

	public void Reset() { mElapsed = 0f; }

	public void Active()
	{
		if (mLayers == null) Initialize();
		mElapsed = 0f;
		mPlaying = true;
		gameObject.SetActive(true);
	}

	public void DeActive()
	{
		mPlaying = false;
		gameObject.SetActive(false);
	}

	void Update()
	{
		if (!mPlaying) return;
		mElapsed += Time.deltaTime;
		foreach (EffectLayer layer in mLayers)
			if (layer.duration < 0f || mElapsed < layer.duration) return;
		DeActive();
	}
}
