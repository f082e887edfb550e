using UnityEngine;

public class LifeGaugeController : MonoBehaviour {
	SimpleMainUpdate m_MainComponent;
	UIFilledSprite m_UiFillSprite;

	// Use this for initialization
	void Start () {
		m_MainComponent = GameObject.Find("MainGameUpdate").GetComponent<SimpleMainUpdate>();
		m_UiFillSprite = GetComponent<UIFilledSprite>();
	}
	
	// Update is called once per frame
	void Update () {
		m_UiFillSprite.fillAmount = (float)m_MainComponent.m_NowLife / (float)m_MainComponent.m_MaxLife;
	}
}
