/*
 * A singleton that survives scene loads and pools AudioSource components per clip on its own
 * GameObject. GetAudioSource returns an idle source for a clip or adds a new one, FadeOutStart
 * runs one fade coroutine per source, and ClearCache destroys idle sources. Awake keeps the first
 * instance and destroys later copies. Start creates the collections, so calls made before Start
 * find them null.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SoundManager : MonoBehaviour {
	private static	SoundManager			instance;
	public static	SoundManager Instance	{ get { return instance; } }
	
	/// <summary>
	/// Maps each clip to the sources created for it; only GetAudioSource adds to these lists.
	/// </summary>
	private 		Dictionary<AudioClip, ArrayList> CacheDictionary;
	
	/// <summary>
	/// Sources now fading, so the same source is never faded twice at once.
	/// </summary>
	private			List<AudioSource>		fadeOutList;

	
	//外からAudioSourceクラスに制御依頼
	public AudioSource	GetAudioSource( AudioClip audioClip )
	{
		if( !CacheDictionary.ContainsKey( audioClip ) )
		{
			// On the first request for a clip, its list is created and the new source goes into
			// it.
			CacheDictionary[ audioClip ] = new ArrayList();
			return AddAudioSource( audioClip );
		}
		else
		{
			ArrayList caches = CacheDictionary[ audioClip ];
			if( caches == null )
			{
				Debug.LogError( audioClip.ToString()+": cache doesnt exist!" );
				return null;
			}
			else
			{
				foreach( AudioSource audioSource in caches )
				{
					// The first idle source is returned; it counts as busy only once the caller
					// starts it playing.
					if( !audioSource.isPlaying )
					{
						return audioSource;
					}
				}
				return AddAudioSource( audioClip );
			}
		}
	}
	
	// フェード最中にフェードするとバグがでるのでAudioSource毎に対応する
	public void FadeOutStart( AudioSource audioSource, float fadeOutTime )
	{
		if( audioSource != null && audioSource.isPlaying && !fadeOutList.Contains(audioSource))
		{
			fadeOutList.Add( audioSource );
			StartCoroutine( Fadeout( audioSource, fadeOutTime ) );
		}
	}
	
	public void ClearCache()
	{
		foreach( KeyValuePair<AudioClip, ArrayList> cacheList in CacheDictionary )
		{
			//末尾から捜査してちまちま消す
			for( int i=cacheList.Value.Count-1; i>=0; i-=1 )
			{
				AudioSource audioSource = (AudioSource)cacheList.Value[i];
				if( !audioSource.isPlaying )
				{
					// The clip's key stays in the dictionary, so its list can end up empty.
					cacheList.Value.Remove( audioSource );
					Destroy( audioSource );
				}
			}
		}
	}
	
	void Awake()
	{
		if( instance != null )
		{
			Destroy( gameObject );	
		}else
		{
			instance = this;
			//はしごしとく
			DontDestroyOnLoad( gameObject );
		}
		
	}
	
	void Start()
	{
		fadeOutList = new List<AudioSource>();
		CacheDictionary = new Dictionary<AudioClip, ArrayList>();
	}
	
	// Update is called once per frame
	void Update()
	{
	
	}
	
	AudioSource AddAudioSource( AudioClip audioClip )
	{
		AudioSource audioSource = this.gameObject.AddComponent<AudioSource>();
		audioSource.clip = audioClip;
		
		CacheDictionary[ audioClip ].Add( audioSource );
		
		return audioSource;
	}
	
	
	
	IEnumerator Fadeout( AudioSource audioSource, float duration )
	{
		float currentTime = 0;
		float waitTime = 0.02f;
		float firstVol = audioSource.volume;
		
		// Steps every 0.02 s; with a duration of 1, volume falls by 2% of firstVol per step over
		// about 50 steps.
		while( duration > currentTime )
		{
			audioSource.volume = Mathf.Lerp( firstVol, 0, currentTime/duration );
			yield return new WaitForSeconds( waitTime );
			
			currentTime += waitTime;
		}
		
		audioSource.Stop();
		// Volume is restored after stopping, so the pooled source plays at its old level next
		// time.
		audioSource.volume = firstVol;
		fadeOutList.Remove(audioSource);
	}
	
}
