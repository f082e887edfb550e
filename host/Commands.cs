// The typed commands of the host, standing in for the touch screen: tap, type, slide, check, drag, key,
// touch, release, wait, show, quit.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using UnityEngine;

public class Commands
{
	readonly TextWriter output;

	public Commands(TextWriter output)
	{
		this.output = output;
	}

	/// <summary>Runs one command line; false once the user asked to quit.</summary>
	public bool Run(string line)
	{
		string[] words = line.Trim().Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
		if (words.Length == 0 || words[0].StartsWith("#")) return true;
		string arg = words.Length > 1 ? words[1] : "";
		string rest = words.Length > 2 ? words[2] : "";
		switch (words[0]) {
		case "quit":
			return false;
		case "wait":
			Engine.Run(Number(arg));
			return true;
		case "show":
			output.Write(Show.Scene());
			return true;
		case "key":
			Input.SetKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true), rest != "up");
			break;
		case "touch":
			string[] xy = rest.Split(' ');
			Input.SetTouch(int.Parse(arg), Number(xy[0]), Number(xy[1]));
			break;
		case "release":
			Input.ReleaseTouch(int.Parse(arg));
			break;
		default:
			GameObject go = Find(arg);
			if (go == null) {
				output.WriteLine("no object " + arg);
				return true;
			}
			Act(words[0], go, rest);
			break;
		}
		Engine.Step();
		return true;
	}

	void Act(string command, GameObject go, string rest)
	{
		switch (command) {
		case "tap":
			UICamera.Notify(go, "OnPress", true);
			Engine.Step();
			UICamera.Notify(go, "OnPress", false);
			UICamera.Notify(go, "OnClick", null);
			break;
		case "type":
			go.GetComponent<UIInput>().text = rest;
			break;
		case "slide":
			go.GetComponent<UISlider>().sliderValue = Number(rest);
			break;
		case "check":
			if (go.GetComponent<UICheckbox>().isChecked != (rest == "on")) UICamera.Notify(go, "OnClick", null);
			break;
		case "drag":
			// The finger (touch 0, the mouse) starts on the object, may hold still, then moves with the drag.
			string[] d = rest.Split(' ');
			Vector2 step = new Vector2(Number(d[0]), Number(d[1])) / 5f;
			Camera eye = UICamera.mainCamera;
			Vector3 at = eye != null ? eye.WorldToScreenPoint(go.transform.position) : Vector3.zero;
			Input.SetTouch(0, at.x, at.y);
			UICamera.Notify(go, "OnPress", true);
			if (d.Length > 2) Engine.Run(Number(d[2]));
			for (int i = 0; i < 5; i++) {
				Engine.Step();
				Input.SetTouch(0, at.x + step.x * (i + 1), at.y + step.y * (i + 1));
				UICamera.Notify(go, "OnDrag", step);
			}
			Engine.Step();
			Input.ReleaseTouch(0);
			UICamera.Notify(go, "OnPress", false);
			break;
		default:
			output.WriteLine("unknown command " + command);
			break;
		}
	}

	static float Number(string text)
	{
		return float.Parse(text, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// The active object of that name (or path end "Parent/Child"; "NAME#N" the Nth of them in show's order);
	/// else a visible one with an enabled collider, as a button has, comes first.
	/// </summary>
	public static GameObject Find(string name)
	{
		int nth = 0, hash = name.LastIndexOf('#');
		if (hash > 0 && int.TryParse(name.Substring(hash + 1), out nth)) name = name.Substring(0, hash);
		var found = Engine.SceneObjects.Where(go => {
			if (!go.activeInHierarchy) return false;
			string path = Show.Path(go);
			return path == name || path.EndsWith("/" + name);
		}).ToList();
		if (nth > 0) return nth <= found.Count ? found[nth - 1] : null;
		return found.FirstOrDefault(go => !Show.Hidden(go) && go.collider != null && go.collider.enabled)
			?? found.FirstOrDefault(go => go.collider != null && go.collider.enabled) ?? found.FirstOrDefault();
	}
}
