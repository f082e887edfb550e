/*
 * Streams an audio clip from url into the attached AudioSource and can replay it when playback is
 * judged to have ended. Play starts a coroutine that begins playback early once the partly
 * downloaded clip is ready, then makes sure it is playing when the download finishes and sets
 * loadCompleted. Update then uses IsEnd to restart playback when loop is on. _audio is set in
 * Start, so Play must come after it.
 */
using UnityEngine;
using System.Collections;

public class SAStreamingAudio : MonoBehaviour {

	public string url = "http://audio.example/api/v1/musics/audio?sid=YOUR_SESSION_ID&music_id=1";
	public AudioType audioType = AudioType.MPEG;
	public bool loop;

	private AudioSource _audio;
	private bool loadCompleted;
	
	private float[] numberleft = new float [1];
	private float[] numberright = new float [1];
	
	private float muteLength;
	private const int MuteThresholdForEstimateToEnd = 3;
	
	void Start()
	{
		_audio = GetComponent<AudioSource>();
	}

	public void Play()
	{
		StartCoroutine(StartPlay());
	}
	
	IEnumerator StartPlay ()
	{
		WWW www = new WWW (url);
		// The second argument requests a streaming clip, so playback can start before the download
		// completes.
		_audio.clip = www.GetAudioClip(false, true, audioType);
		float elapsedTime = 0f;
		while(!www.isDone)
		{
			Debug.Log("******************* LOADING:" + www.progress + ":" + www.uploadProgress +":"+_audio.clip.isReadyToPlay);
			Debug.Log(_audio.clip.length + ":" +_audio.clip.samples);
			yield return new WaitForSeconds (0.1f);
			if(www.error != null)
			{
				Debug.Log("############### ERROR!");
				// An error ends the wait loop; the check after the loop then stops without playing.
				break;
			}
			elapsedTime += 0.1f;
			if(!_audio.isPlaying && elapsedTime > 4f && _audio.clip.isReadyToPlay)
			{
					_audio.Play();
					Debug.Log ("******************* START PLAY1");
			}
		}
		if(www.error != null)
		{
			yield break;
		}
		Debug.Log ("******************* LOAD COMPLETE");
		if(!_audio.isPlaying)
		{
			_audio.Play();
		}
		loadCompleted = true;
		Debug.Log("playing=" + _audio.isPlaying + " time=" + _audio.time + "(" + _audio.timeSamples + ")/" + _audio.clip.length);
	}

	void Update()
	{
		if(_audio.clip != null && loadCompleted && loop && IsEnd)
		{
			_audio.Play();
		}
	}
	
	bool IsEnd {
		get
		{
			// While the source plays, one output sample from each channel is read per call. More
			// than 3 seconds of silence added up across frames counts as the end. A stopped source
			// counts as ended at once.
			if(_audio.isPlaying)
			{
				_audio.GetOutputData(numberleft, 0);
				_audio.GetOutputData(numberright, 1);
				
				if(numberleft[0] == 0 && numberright[0] == 0)
				{
					muteLength += Time.deltaTime;
				}
				else
				{
					muteLength = 0;
				}
				
				if(muteLength > MuteThresholdForEstimateToEnd)
				{
					muteLength = 0;
					return true;
				}
			}
			else
			{
				return true;
			}
			return false;
		}
	}
}
