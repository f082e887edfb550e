/*
 * Reuses the sliced sprite but reports its type as Tiled, repeating the image.
 */
using UnityEngine;

[ExecuteInEditMode]
public class UITiledSprite : UISlicedSprite {
	public override Type type{get{return Type.Tiled;}}


}
