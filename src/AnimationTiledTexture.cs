/*
 * Plays a flipbook animation by rewriting this mesh's UVs so that it shows one tile of the
 * material's texture at a time. Initialize clamps the inspector values, works out a tile size and
 * a start offset in pixels, and shows the first tile. Update adds up elapsed time and calls
 * UpdateSprite once per interval. UpdateSprite maps the current index to UVs and advances it,
 * wrapping at animationTimes. Initialize runs from both OnEnable and Start, so on first activation
 * it resets twice.
 */
using UnityEngine;

public class AnimationTiledTexture : MonoBehaviour {
	
	public int startIndex = 0;                                          //開始インデックス
	public int allColumns = 1;                                  //アニメーションを含めた総スプライト縦列数
	public int allRows = 1;                                     //アニメーションを含めた総スプライト行数
	
	public int animationTimes = 1;                      //アニメーション回数。通常は0以外の数値を入れておけば良い
	public int animationColumns = 1;            //何コマ
	public int animationRows = 1;                       //何行
	public float animationInterval = 0.1f;      //アニメーション間隔
	
	private Material material;                                  //スプライトに貼っているマテリアル。
	private Mesh mesh;                                                  //スプライトメッシュ

	private int index;                                                  //現在のアニメーションのインデックス
	private float deltaTime;                                            //経過時間管理
	private Vector2 size;                                               //表示するタイルのサイズ
	private Vector2 offset = new Vector2(0, 0);             //オフセット
	private bool bFirstUpdate = false;

	void Initialize()
	{
		//調整を入れる
		if (allColumns < 1)
			allColumns = 1;
		if (allRows < 1)
			allRows = 1;
		if (startIndex < 0)
			startIndex = 0;

		if (animationTimes < 1)
			animationTimes = 1;
		if (animationColumns < 1)
			animationColumns = 1;
		if (animationRows < 1)
			animationRows = 1;

		if (animationInterval < 0)
			animationInterval = 0;

		material = GetComponent<MeshRenderer>().sharedMaterial;
		mesh = GetComponent<MeshFilter>().mesh;

		index = 0;
		deltaTime = 0;

		// This is integer pixel division. A 256x256 texture with allRows 4 and allColumns 4 gives
		// 64x64 tiles. startIndex 5 then gives an offset of (64, 64), one tile across and one
		// down, because allRows is used as the tile count per horizontal line.
		size = new Vector2(material.mainTexture.width / allRows, material.mainTexture.height / allColumns);
		offset = new Vector2(size.x * (startIndex % allRows), size.y * (startIndex / allRows));

		UpdateSprite();
	}

	void Start()
	{
		Initialize();
	}

	void OnEnable()
	{
		Initialize();
	}

	void Update()
	{
		if (!bFirstUpdate)
		{
			mesh = GetComponent<MeshFilter>().mesh;
			bFirstUpdate = true;
		}
		deltaTime += Time.deltaTime;
		if (deltaTime >= animationInterval)
		{
			UpdateSprite();
		}
	}

	//アニメーション効果を出すためにUVを変更する
	void UpdateSprite()
	{
		// Subtracting rather than zeroing keeps leftover time, so after a long frame each later
		// frame advances once until the time has caught up. The call from Initialize leaves
		// deltaTime at -animationInterval.
		deltaTime -= animationInterval;	//10フレーム毎にアニメーションする場合、経過時間が10よりも大きくならないようにここで保つ

		Vector2 min = offset + new Vector2(size.x * (index % animationRows), size.y * (index / animationRows));
		Vector2 max = min + size;

		Vector2[] uva = new Vector2[4];
		// V is negated, and vertices 0 and 2 take the bottom edge (max.y) while 1 and 3 take the
		// top. With the 64px example, index 0 spans U 0.25 to 0.5 and V -0.5 to -0.25.
		uva[0] = new Vector2(min.x / material.mainTexture.width, -max.y / material.mainTexture.height);
		uva[1] = new Vector2(min.x / material.mainTexture.width, -min.y / material.mainTexture.height);
		uva[2] = new Vector2(max.x / material.mainTexture.width, -max.y / material.mainTexture.height);
		uva[3] = new Vector2(max.x / material.mainTexture.width, -min.y / material.mainTexture.height);
		mesh.uv = uva;

		index++;

		if (index >= animationTimes)
		{
			index = 0;
		}
	}
}
