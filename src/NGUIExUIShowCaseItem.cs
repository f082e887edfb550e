/*
 * Draws one carousel slot as a main and a shadow UITexture sharing one texture. SetTexture returns
 * early when the texture and dark state are unchanged. Otherwise it sets a shader if one is found
 * and tints main: white or dark grey for a centre slot, dimmed or darker for a side slot. The
 * shadow stays black.
 */
using UnityEngine;

[AddComponentMenu("NGUI/NGUI Extension/UIShowcaseItem")]
public class NGUIExUIShowCaseItem : MonoBehaviour {
	
	private const string DefaultShader = "Mobile/Particles/VertexLit Blended";

	public UITexture main, shadow;
	public bool center;
	private bool isDarkColor = false;
	private Color _centerDarkColor = new Color(0.2f, 0.2f, 0.2f, 1f);
	private Color _sideDarkColor = new Color(0.15f, 0.15f, 0.15f, 1f);
	
	public void SetTexture(Texture2D texture, bool darkColor = false)
	{
		if (texture == null)
		{
			return;
		}
		
		// Both the texture and the dark state must match for the early return.
		if (isDarkColor == darkColor)
		{
			if (texture.Equals(main.mainTexture))
			{
				return;
			}
		}
		
		// shader set!
		Shader shader = Shader.Find(DefaultShader);
		if (shader != null)
		{
			main.shader = shadow.shader = shader;
		}
		
		if (center)
		{
			if (darkColor)
			{
				main.color = this._centerDarkColor;
			}
			else
			{
				main.color = new Color(1f, 1f, 1f, 1f);
			}
			
			shadow.color = new Color(0f, 0f, 0f, 1f);
		}
		else
		{			
			if (darkColor)
			{
				main.color = this._sideDarkColor;
			}
			else
			{
				main.color = new Color(0.25f, 0.25f, 0.25f, 1f);
			}
			
			shadow.color = new Color(0f, 0f, 0f, 1f);
		}
		
		main.mainTexture = shadow.mainTexture = texture;
		
		// Stored last, so the next early-return check compares against what is shown.
		isDarkColor = darkColor;
	}
	
	public void ClearTexture()
	{
		main.mainTexture = shadow.mainTexture = null;
	}
}
