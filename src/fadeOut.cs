/*
 * StartFadeOut first disables colliders under hideObj so they can't be clicked mid-fade, then a
 * black full-screen GUI overlay rises from clear to opaque over fadeTime. Once it is opaque,
 * Update deactivates hideObj and loads nextLevel if that is non-empty.
 */
using UnityEngine;

public class fadeOut : MonoBehaviour {
	private Texture2D fadeOutTexture;

	public float fadeTime = 0.5f;
	private int drawDepth = -1000;
 	private float alphaRate;
	private bool nowFadeOut;
	private bool endFadeOut;
	
	// 反映したい色をRGBA形式で入れる
	private Color alphaColor = new Color(0, 0, 0, 1);
	public	GameObject hideObj;
	public string nextLevel;
	
	public void Start()
	{
		alphaRate = 0;
		nowFadeOut = false;
		endFadeOut = false;
	}
	void setCollider(GameObject obj,bool sw){
		if(obj==null) return;
		// Recurses through every descendant of obj; obj's own collider is left unchanged.
		foreach(Transform t in obj.transform){
			if(t.gameObject.collider!=null){
				t.gameObject.collider.enabled = sw;
			}
			this.setCollider(t.gameObject,sw);
		}
	}
	public void Update () {
		if (endFadeOut) {
			if(hideObj!=null){
				hideObj.SetActive(false);
			}
			// Checked every frame after the fade ends; an empty nextLevel leaves the screen black
			// with no scene change.
			if(nextLevel.Length>0){
				Application.LoadLevel(nextLevel);
			}
		}
	}
	
	public void OnGUI()
	{
		if( nowFadeOut)
		{
			// OnGUI runs for several events a frame; the alpha rises once a frame, on repaint.
			if(Event.current.type == EventType.Repaint) {
				alphaRate += (1/fadeTime)*Time.deltaTime;
			}
			//alphaRateがもし1以上になったらここで終わる
			if(alphaRate >= 1)
			{
				alphaRate = 1;
				endFadeOut = true;
			}
			
			alphaColor.a = alphaRate;
				
			GUI.color = alphaColor;
			
			GUI.depth = drawDepth;
			
			GUI.DrawTexture( new Rect( 0, 0, Screen.width, Screen.height ), fadeOutTexture );
			
		}
	}
	
	//実行
	public void StartFadeOut()
	{
		fadeOutTexture = new Texture2D (1, 1);
		fadeOutTexture.SetPixel (0, 0, alphaColor);
		fadeOutTexture.Apply ();
		
		Debug.Log("StartFadeOut");
		setCollider(hideObj,false);
		nowFadeOut = true;
	}
}
