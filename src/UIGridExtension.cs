/*
 * Estimates a UIGrid's laid-out height from its child count, row width and cell height.
 */
using UnityEngine;

public static class UIGridExtension
{
	public static float GetHeight (this UIGrid t)
	{
		int childCount = t.transform.childCount;
		if (childCount > 0) {
			// A maxPerLine of 0 is treated as one column. With 7 children and 3 per line, there
			// are 3 rows times cellHeight; every direct child counts.
			int line = t.maxPerLine > 0 ? t.maxPerLine : 1;
			int rows = Mathf.CeilToInt ((float)childCount / line);
			return rows * t.cellHeight;	
		}
		return 0;
	}

	public static float GetWorldHeight (this UIGrid t)
	{
		// Scales the local height by the grid's lossy y scale to get world height.
		return t.GetHeight () * t.transform.lossyScale.y;
	}

}
