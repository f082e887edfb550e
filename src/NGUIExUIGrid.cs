using UnityEngine;

[AddComponentMenu("NGUI/NGUI Extension/UIGrid")]
[ExecuteInEditMode]
public class NGUIExUIGrid : UIGrid
{
	public float Height
	{
		get
		{
			int count = this.transform.childCount;
			if(count > 0){
				// Example: 7 children with maxPerLine 3 give 3 rows, so the height is 3 *
				// cellHeight.
				int lineCount = Mathf.CeilToInt(count / (float)maxPerLine);
				return lineCount * cellHeight;
			}else{
				return 0;
			}
		}
	}
}
