/*
 * Builds a one-quad mesh from four vertices set in the inspector, with fixed UVs and two
 * triangles, and scales the object to the screen in one of three modes. fullScreen is checked
 * first, then aspectSquare, then heightFitting. It runs in the editor too. The Color setter fills
 * every vertex color and pushes the colors to the shared mesh. OnDestroy releases the mesh made in
 * Awake.
 */
using UnityEngine; 

[ExecuteInEditMode]
public class OneQuadMesh : MonoBehaviour
{
	public bool fullScreen;
	
	public float cameraSize = 100;
	
	public bool aspectSquare;
	public Vector3[] newVertices;
	public Vector2[] newUV;

	public Color[] newColors;

	public float dispHeight;
	public float dispWidth;
	public float widthRate;
	public float heightRate;

	public int[] newTriangles;
	public bool heightFitting;
	
	public Color Color
	{
		set {
			for(int i = 0; i < newColors.Length; ++i)
			{
				newColors[i] = value;
			}
			
			MeshFilter filter = GetComponent<MeshFilter>();
			if(filter != null)
			{
				// After Awake, sharedMesh is the mesh created there, so this writes to the same
				// mesh.
				filter.sharedMesh.colors = newColors;
			}
		}
	}

	Mesh mesh;

	void Awake()
	{
		mesh = new Mesh ();
		GetComponent<MeshFilter>().mesh = mesh;
		newUV		 = new Vector2[]
		{
				new Vector2 (0, 0), new Vector2 (0, 1),
				new Vector2(1, 0), new Vector2 (1, 1)
		};

		newTriangles = new int[]
		{
			0, 1, 2,
			2, 1, 3
		};

		// newColors must be sized before the Color setter below is used. The triangles use indices
		// up to 3, so newVertices needs at least four entries.
		newColors = new Color[newVertices.Length];

		mesh.vertices = newVertices;
		mesh.uv = newUV;
		mesh.triangles = newTriangles;
		this.Color = Color.white;
		mesh.RecalculateNormals();

		if(fullScreen) {
			widthRate = (float)Screen.width / (float)Screen.height;
			float nowSizeX = cameraSize * widthRate;
			// With a 1920x1080 screen and cameraSize 100, widthRate is 1.78 and the scale becomes
			// (177.8, 100, 1).
			transform.transform.localScale = new Vector3(nowSizeX, cameraSize, 1);
		}
		else if(aspectSquare)
		{
			// スクリーンのアスペクトに合わせて正方形を貼る場合に使う
			if(dispHeight <= 0 || dispWidth <= 0) {
				dispHeight = Screen.height;
				dispWidth  = Screen.width;
			}
			if(widthRate <= 0) {
				widthRate = dispWidth/dispHeight;
			}


			float sizeZ = transform.transform.localScale.y;
			// This keeps the scale's y as it is and widens x by the aspect ratio.
			float sizeX = sizeZ * widthRate;
			transform.transform.localScale = new Vector3(sizeX, sizeZ, 1);
		}
		else if(heightFitting)
		{
			widthRate = (float)Screen.width / (float)Screen.height;

			float nowSizeX = cameraSize * widthRate;
			float nowSizeZ = nowSizeX * heightRate;
			transform.transform.localScale = new Vector3(nowSizeX, nowSizeZ, 1);
		}
	}
	
	void Update()
	{
		if(fullScreen) {
			widthRate = (float)Screen.width / (float)Screen.height;
			float nowSizeX = cameraSize * widthRate;
			transform.transform.localScale = new Vector3(nowSizeX, cameraSize, 1);
		}	
		else if(aspectSquare)
		{
			// スクリーンのアスペクトに合わせて正方形を貼る場合に使う
			float sizeZ = transform.transform.localScale.y;
			// widthRate is not worked out again here; the value from Awake or the inspector is
			// used.
			float sizeX = sizeZ * widthRate;
			transform.transform.localScale = new Vector3(sizeX, sizeZ, 1);
		}
		else if(heightFitting)
		{
			widthRate = (float)Screen.width / (float)Screen.height;

			float nowSizeX = cameraSize * widthRate;
			float nowSizeZ = nowSizeX * heightRate;
			transform.transform.localScale = new Vector3(nowSizeX, nowSizeZ, 1);
		}
	}

	void OnDestroy()
	{
		GetComponent<MeshFilter>().mesh = null;
		Destroy(mesh);
		mesh = null;
		this.newVertices = null;
		this.newUV = null;
		this.newTriangles = null;
	}

	void OnDisable()
	{
	}

	void OnApplicationQuit()
	{
	}
}
