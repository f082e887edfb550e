/*
 * Draws a black full-screen GUI overlay and lowers its alpha from 1 to 0 over fadeTime, starting
 * on Awake. While awakeToStart is false the overlay stays opaque until PlayFadeIn sets it. When
 * the fade ends, Update drops the texture and drawing stops.
 */
using UnityEngine;

public class fadeIn : MonoBehaviour {
	private Texture2D fadeOutTexture;
	
	public float fadeTime = 0.5f;
	private int drawDepth = -1000;
	private float alphaRate;
	private bool nowFadeIn;
	private bool endFadeIn;
	
	// 反映したい色をRGBA形式で入れる
	private Color alphaColor = new Color(0, 0, 0, 1);
	public bool awakeToStart = true;
	
	public void Awake()
	{
		alphaRate = 1;
		nowFadeIn = false;
		endFadeIn = false;
		this.StartFadeIn();
	}
	
	public void Update () {
		if (endFadeIn) {
			fadeOutTexture = null;
			nowFadeIn = false;
		}
	}
	
	public void OnGUI()
	{
		if( nowFadeIn)
		{
			if(awakeToStart) {
				// OnGUI runs for several events a frame; each repaint subtracts deltaTime/fadeTime,
				// with fadeTime 0.5 and deltaTime 0.02 that is 0.04.
				if(Event.current.type == EventType.Repaint) {
					alphaRate -= (1/fadeTime)*Time.deltaTime;
				}
				//alphaRateがもし0以下になったらここで終わる
				if(alphaRate <= 0)
				{
					alphaRate = 0;
					endFadeIn = true;
				}
				
			}else {
				alphaRate = 1;
			}

			
			alphaColor.a = alphaRate;
				
			GUI.color = alphaColor;
			
			GUI.depth = drawDepth;
			
			GUI.DrawTexture( new Rect( 0, 0, Screen.width, Screen.height ), fadeOutTexture );
		}
	}
	
	public void PlayFadeIn()
	{
		awakeToStart = true;
	}
	public void StartFadeIn()
	{
		fadeOutTexture = new Texture2D (1, 1);
		fadeOutTexture.SetPixel (0, 0, alphaColor);
		fadeOutTexture.Apply ();
		
		Debug.Log("StartFadeIn");
		nowFadeIn = true;
	}
}
