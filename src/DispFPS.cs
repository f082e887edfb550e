using UnityEngine;

//*--------------------------------------------------------           
// <summary>画面右下にフレーム秒数表示用クラス。　      </summary>
// <interval>  更新間隔秒数。</interval>
// <update>DispFPS.cs;update</update> 							

public class DispFPS : MonoBehaviour
{
	public UILabel fpsTextLabel;           ///<Inspectorでも設定が必要
	public float updateInterval = 0.5F;
	
	private float accum;
	private int   frames;
	private float timeleft;
	
	// Use this for initialization
	void Start()
	{
		
		if (!fpsTextLabel)
		{
			enabled = false;
			return;
		}

		timeleft = updateInterval;  
	}

	// Update is called once per frame
	void Update()
	{
		// 裏始まる前でも動いているタイマー
		timeleft -= Time.deltaTime;

		accum += Time.timeScale / Time.deltaTime;
		++frames;

		// Interval ended - update GUI text and start new interval
		if (timeleft <= 0.0)
		{
			// display two fractional digits (f2 format)     
			float fps   = (accum / frames);
			string fpsString = System.String.Format("{0:F2} FPS",fps);
			fpsTextLabel.text = fpsString;

			if (gameObject.guiText)
			{
				gameObject.guiText.material.color = Color.white;
			}

			timeleft     = updateInterval;
			accum        = 0.0F;
			frames       = 0;
		}
	}
}
