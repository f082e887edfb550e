/*
 * UILabel helpers that cut text to one line with a marker, or shrink the label until its text
 * fits.
 */
using UnityEngine;
using System.Collections.Generic;
using Zephyr.Utility;

public static class UILabelExtension
{
	public static string Strip (this UILabel label, string text, char terminator)
	{
		
		text = text.Replace ("\n", string.Empty);
	
		// Line width is divided by the x scale to get font units, and wrapping stops at 2 lines.
		string processed = label.font.WrapText (text, label.lineWidth / label.cachedTransform.localScale.x, 2);
		
		int index = processed.IndexOf ('\n');
		if (index != -1) {
			// Keeps the text before the break minus its last character, then adds the terminator:
			// "Hello\nworld" becomes "Hell" plus the terminator.
			processed = processed.Remove (index - 1);
			processed += terminator;
		}
	
		return processed;
	}
	
	public static void FitText (this UILabel label)
	{
		Vector3 scale = label.transform.localScale;
		// Shrinks x and y by 1 per step, sets z to 1, and stops once x reaches 10 or less.
		while (!label.processedText.Equals (label.text)) {
			if (scale.x <= 10) {
				break;
			}
			scale = new Vector3 (scale.x - 1, scale.y - 1, 1);
			label.transform.localScale = scale;
		}
	}
}
