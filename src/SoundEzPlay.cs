/*
 * Wraps one AudioSource. Play loads or takes a clip, starts it at startTime, can schedule this
 * GameObject's destruction after the clip length, and returns that length in seconds. GetNowTime
 * reads the playhead from the sample position, and Pause switches between pausing and resuming.
 */
using UnityEngine;

public class SoundEzPlay : MonoBehaviour {
	public	AudioSource		audioSrcObj;
	public	string	myName;
	public	bool	bAutoDestroy;
	
	public	float	startTime=0;
	
	public	float	GetVolume()		{ return audioSrcObj.volume; }
	public	void	SetVolume(float vol)	{ audioSrcObj.volume=vol; }
	public	bool IsPlay(){return audioSrcObj.isPlaying;}
	
	public	float	GetNowTime(){
		// Sample position divided by clip frequency gives seconds; 88200 samples at 44100 Hz is
		// 2.0.
		return (float)audioSrcObj.timeSamples/(float)audioSrcObj.clip.frequency;
	}

	public	float	GetStartTime(){return startTime;}
	public	void	SetStartTime(float start_time){
		startTime = start_time;
		// Moves the playhead at once, not only for the next Play.
		audioSrcObj.time = startTime;
	}
	
	public	void	Stop(){
		audioSrcObj.Stop();
	}
	
	public	float	Play( string str,bool sw )	{
		myName=str;
		bAutoDestroy=sw;
		
		// The path names a clip under a Resources folder; if none is found, clip is null and
		// reading its length fails.
		AudioClip clip = (AudioClip)Resources.Load( myName );
		audioSrcObj.clip=clip;
		audioSrcObj.time=startTime;
		audioSrcObj.Play();
		Debug.Log("play:"+clip.length);
		if(bAutoDestroy){
			Destroy( gameObject, clip.length );
		}
		
		return clip.length;
	}
	
	public	float	Play( AudioClip audioClip, bool sw )	{
		myName=string.Empty;
		bAutoDestroy=sw;
		
		audioSrcObj.clip=audioClip;
		audioSrcObj.time=startTime;
		audioSrcObj.Play();
		Debug.Log("play:"+audioClip.length);
		if(bAutoDestroy){
			Destroy( gameObject, audioClip.length );
		}
		
		return audioClip.length;
	}
	
	public	void	Pause( bool sw )	{
		if( sw == true )	{ audioSrcObj.Pause();	}
		else				{ audioSrcObj.Play();	}
	}
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
