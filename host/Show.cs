// The host's `show`: prints the live scene as a player would see it (labels, inputs, sprites, textures,
// sliders, checkboxes, buttons, web pages, playing sounds, the message box and the loading overlay), one
// object a line.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Text.RegularExpressions;
using UnityEngine;

public static class Show
{
	/// <summary>
	/// Objects come in Engine.SceneObjects order, indented two spaces per parent level; an object
	/// whose Describe is empty gets no line, but its children are still checked one by one, while
	/// anything inactive or under a hidden box or overlay is left out.
	/// </summary>
	public static string Scene()
	{
		var text = new StringBuilder("scene " + Application.loadedLevelName + "\n");
		// The fade is reported only when its alpha was drawn in the current frame, so a fade drawn
		// earlier does not appear; alpha 0.5 prints "screen faded 0.50".
		if (GUI.drawnFrame == Time.frameCount && GUI.drawnAlpha > 0f) text.Append(string.Format(CultureInfo.InvariantCulture, "screen faded {0:0.00}\n", GUI.drawnAlpha));
		foreach (GameObject go in Engine.SceneObjects) {
			if (!go.activeInHierarchy || Hidden(go)) continue;
			string line = Describe(go);
			if (line.Length > 0) text.Append(new string(' ', 2 * Depth(go))).Append(go.name).Append(':').Append(line).Append('\n');
		}
		return text.ToString();
	}

	/// <summary>
	/// Names are joined from the root down with "/", as in "UI Root/MessageBox/Message";
	/// Commands.Find matches a typed name against this whole path or its end.
	/// </summary>
	public static string Path(GameObject go)
	{
		Transform parent = go.transform.parent;
		return parent == null ? go.name : Path(parent.gameObject) + "/" + go.name;
	}

	static int Depth(GameObject go)
	{
		// A root object is at depth 0, its child at 1, and so on; Scene turns depth 2 into four
		// spaces.
		return go.transform.parent == null ? 0 : 1 + Depth(go.transform.parent.gameObject);
	}

	// A message box or loading overlay is shown by moving it to its show position.
	public static bool Hidden(GameObject go)
	{
		// The walk goes from the object up to its root, so every object beneath a message box or
		// loading overlay that is away from its show position counts as hidden too.
		for (Transform t = go.transform; t != null; t = t.parent) {
			var box = t.GetComponent<NGUIExMessageBox>();
			if (box != null && t.localPosition != box.showPosition) return true;
			var loading = t.GetComponent<NGUIExUILoading>();
			if (loading != null && t.localPosition != loading.showPosition) return true;
		}
		return false;
	}

	static string Describe(GameObject go)
	{
		var parts = new List<string>();
		if (go.GetComponent<NGUIExMessageBox>() != null) parts.Add("[message box]");
		if (go.GetComponent<NGUIExUILoading>() != null) parts.Add("[loading]");
		var label = go.GetComponent<UILabel>();
		if (label != null) {
			// NGUI colour tags such as [ff0000] and [-] are stripped and newlines written as \n so
			// each object stays on one line; null text prints as "".
			parts.Add("\"" + Regex.Replace(label.text ?? "", @"\[[0-9a-fA-F]{6}\]|\[-\]", "").Replace("\n", "\\n") + "\"");
			Color32 c = label.color;
			// Only a non-white colour is printed and alpha is ignored: r 255, g 0, b 0 gives
			// "color ff0000".
			if (c.r != 255 || c.g != 255 || c.b != 255) parts.Add(string.Format("color {0:x2}{1:x2}{2:x2}", c.r, c.g, c.b));
		}
		var tween = go.GetComponent<TweenPosition>();
		if (tween != null && tween.enabled) parts.Add(string.Format(CultureInfo.InvariantCulture, "moving at {0:0},{1:0}", go.transform.localPosition.x, go.transform.localPosition.y));
		var input = go.GetComponent<UIInput>();
		if (input != null) parts.Add("input \"" + input.text + "\"");
		var filled = go.GetComponent<UIFilledSprite>();
		var sprite = go.GetComponent<UISprite>();
		if (sprite != null) parts.Add("sprite " + sprite.spriteName + (filled != null ? " fill " + filled.fillAmount.ToString("0.00") : ""));
		var texture = go.GetComponent<UITexture>();
		if (texture != null) parts.Add("texture " + (texture.mainTexture != null ? texture.mainTexture.name : "none"));
		var renderer = go.GetComponent<MeshRenderer>();
		if (renderer != null && renderer.sharedMaterial != null && renderer.sharedMaterial.mainTexture != null) parts.Add("texture " + renderer.sharedMaterial.mainTexture.name);
		var slider = go.GetComponent<UISlider>();
		if (slider != null) parts.Add("slider " + slider.sliderValue.ToString("0.00"));
		var view = go.GetComponent<UIDraggableCamera>();
		if (view != null) parts.Add(string.Format(CultureInfo.InvariantCulture, "view at {0:0},{1:0}", go.transform.localPosition.x, go.transform.localPosition.y));
		var checkbox = go.GetComponent<UICheckbox>();
		if (checkbox != null) parts.Add("checkbox " + (checkbox.isChecked ? "on" : "off") + (checkbox.enabled ? "" : " (disabled)"));
		var button = go.GetComponent<UIButton>();
		if (button != null) parts.Add(button.enabled ? "button" : "button (disabled)");
		var widget = go.GetComponent<UIWidget>();
		if (widget != null && !widget.enabled) parts.Add("(hidden)");
		var web = go.GetComponent<WebViewObject>();
		// A status of 0 is shown as loading; any other status adds the status, the page title and
		// its text length.
		if (web != null) parts.Add("web page " + web.url + (web.status != 0 ? " (" + web.status + ", \"" + web.title + "\", " + web.textLength + " chars)" : " (loading)")
			+ (web.visible ? "" : " hidden") + " margins " + web.left + "," + web.top + "," + web.right + "," + web.bottom);
		var audio = go.GetComponent<AudioSource>();
		if (audio != null && audio.isPlaying && audio.clip != null) parts.Add(string.Format(CultureInfo.InvariantCulture, "playing {0} {1:0.0}/{2:0.0}s vol {3:0.00}", audio.clip.name, audio.time, audio.clip.length, audio.volume));
		if (go.GetComponent<XffectComponent>() != null) parts.Add(string.Format(CultureInfo.InvariantCulture, "effect at {0:0.00},{1:0.00}", go.transform.position.x, go.transform.position.y));
		// The leading space separates the parts from the "name:" that Scene writes; an empty
		// result tells Scene to skip the object.
		return parts.Count == 0 ? "" : " " + string.Join(" ", parts);
	}
}
