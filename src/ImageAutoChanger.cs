/*
 * Cycles textures through a set of UITexture views in a shuffled order, advancing every
 * intervalTime seconds. Assigning Textures stores them and builds a new random order. Until then,
 * Update changes nothing.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class ImageAutoChanger : MonoBehaviour{
	
	public  UITexture[] view;
	Texture2D[] _textures;
	List<int> _orderList = new List<int>();
	public float intervalTime = 5.0f;	
	float _elapsedTime;
	int _current = 0;
	
	public Texture2D[] Textures { 
		set {
			if (value == null || value.Length == 0) {
				Debug.LogError("[ImageAutoChanger]Texture is not set");
				return;
			}
			_textures = value;
			GenerateOrder();
		}
	}
	
	void Start ()
	{
		// Starting the timer at the interval makes the first Update assign images at once.
		_elapsedTime = intervalTime;
	}

	void Update ()
	{
		if (_elapsedTime >= intervalTime) {
			if (_textures != null) {
				foreach (var texture in view) {
					// Each view takes the next entry in the order. With order [2,0,1] and two
					// views, the first tick shows 2 and 0, and the next shows 1 and 2.
					int i = _current % _orderList.Count;
					int x = _orderList[i];									
					if (_textures.Length > x) {
						texture.mainTexture = _textures[_orderList[i]];
					}
					_current++;
				}
			}
			_elapsedTime = 0;
		}
		_elapsedTime += Time.deltaTime;
	}
	
		
	void GenerateOrder()
	{      
		_orderList = Bingo(_textures.Length);
	}
	
	/// <summary>
	/// Fisher–Yates shuffle of 0..n-1. Random.Range with int bounds excludes the upper bound, so
	/// swapIndex stays within i..n-1.
	/// </summary>
	static List<int> Bingo(int n)
	{
        List<int> list = Enumerable.Range(0, n).ToList();
    	for (int i=0; i<n; i++) {
        	int swapIndex = Random.Range(i, n);
            int t = list[i];
            list[i] = list[swapIndex];
            list[swapIndex] = t; 
    	}
        return list;
	}
}
