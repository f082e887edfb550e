/*
 * Runs once on the first Update: it points the mesh's four UVs at the pixel rectangle between
 * spriteTop and spriteBottom on the material's main texture, assigns that material to the
 * renderer, then removes itself.
 */
using UnityEngine;

///
/// Sprite anim.
/// 見たまんまです。
/// スプライトをセットしたら
/// 自己すっきしちゃう
/// 
public class SpriteAnim : MonoBehaviour {
		//material
		public Material material;
		public Vector2 spriteTop;
		public Vector2 spriteBottom;
	
		void Update ()
		{
				var vertMesh = gameObject.GetComponent<MeshFilter>().mesh;
				if(vertMesh==null) return;
				

				var uvs = new Vector2[4];	
				// Pixels become UV fractions by dividing by texture size, with y negated;
				// spriteTop (64, 32) on a 256x128 texture gives (0.25, -0.25).
				uvs[0] = new Vector2(spriteTop.x / material.mainTexture.width,-spriteTop.y / material.mainTexture.height);
				uvs[1] = new Vector2(spriteTop.x / material.mainTexture.width,-spriteBottom.y / material.mainTexture.height);
				uvs[2] = new Vector2(spriteBottom.x / material.mainTexture.width,-spriteTop.y / material.mainTexture.height);
				uvs[3] = new Vector2(spriteBottom.x / material.mainTexture.width,-spriteBottom.y / material.mainTexture.height);
				
				this.gameObject.renderer.material = material;
				vertMesh.uv = uvs;

				Destroy(this);
					
		}
}
