/*
 * Tests whether a screen point falls inside this lane's quad. Start turns the OneQuadMesh vertices
 * into world-space corners in order around the edge, using only the transform's position, not its
 * rotation or scale. CollisionCheck needs Start to have run first, because coli is empty before
 * then.
 */
using UnityEngine;

public class LaneInputArea : MonoBehaviour 
{
	public enum PHASE
	{
		None,
		Touch,
		Hold,
		Off,
	}

	[HideInInspector]
	public PHASE inputPhase = PHASE.None;
	[HideInInspector]
	public int nowTouchID;
	[HideInInspector]
	public int nowCalcNoteIndex;

	OneQuadMesh quadMesh;

	Vector3[] coli;
	// Use this for initialization
	void Start () 
	{
		quadMesh = GetComponent<OneQuadMesh>();
		coli = new Vector3[4];

		Vector3[] vec = quadMesh.newVertices;
		Vector3 position = transform.position;

		// Taking the vertices in the order 1, 3, 2, 0 follows the quad's outline. Vertices 0 and 3
		// are opposite corners in OneQuadMesh's triangles.
		coli[0] = new Vector3(position.x + vec[1].x,position.y + vec[1].y);
		coli[1] = new Vector3(position.x + vec[3].x,position.y + vec[3].y);
		coli[2] = new Vector3(position.x + vec[2].x,position.y + vec[2].y);
		coli[3] = new Vector3(position.x + vec[0].x,position.y + vec[0].y);

		Debug.Log(position);
		for(int i = 0; i < 4; ++i)
			Debug.Log(vec[i]);
		for(int i = 0; i < 4; ++i)
			Debug.Log(coli[i]);
	}

	// Update is called once per frame
	void Update () 
	{
		
	}

	// 仕様欄メモ
	// メディアン法による当たり判定
	// 境界はpでfalse、qでtrue

	// *
	// 法線方向ベクトル v = (vx, vy)(starty へ向かうベクトル) 
	// 始点→ pp(x,y) のベクトルをT
	// 
	// v・T < 0が成立するならp は法線方向ベクトルの裏側にある
	//
	// 最大値、最小値を取って、外側にあるのが対になる点
	// a,c   または   b,d が反対になる点

	// 反時計回りの探索は外側へ、時計回りは内側へ
	public bool CollisionCheck(Vector2 screenPos)
	{
		Vector3 touchPos = transform.parent.camera.ScreenToWorldPoint(new Vector3(screenPos.x,screenPos.y,0));
		int hit = 0;
		for(int i = 0; i < 4; ++i)
		{
			float a,b,c,d;
			a = coli[(i+1)%4].x - coli[i].x;
			b = coli[(i+1)%4].y - coli[i].y;
			c = touchPos.x - coli[i].x;
			d = touchPos.y - coli[i].y;

			// This is the z part of the cross product of the edge and the corner-to-point vector,
			// and its sign gives the side the point is on. A point exactly on an edge gives 0 and
			// counts like the right side.
			if((a*d - c*b) < 0)
				hit++;
			else
				hit--;
		}

		// すべての辺に対して同じ側にあれば±4となり、内側に当たっている
		return (hit == 4 || hit == -4);
	}
}
