/*
 * Wraps a unity-webview WebViewObject. Initialize creates it and wires the JavaScript-message,
 * load-complete and load-error callbacks. Load, which needs Initialize first, opens Url, makes it
 * scrollable, sets its visibility and injects scripts. The last injected script makes a page click
 * call Unity.call('clicked'). Messages from the page are only logged here, and the load callbacks
 * are virtual so subclasses can react to them.
 */
using UnityEngine;

public class SAWebView : MonoBehaviour {

	public string Url;

	protected WebViewObject webViewObject;
	
	public void Initialize ()
	{
		// Each Initialize call creates a new GameObject.
		webViewObject = (new GameObject("WebViewObject")).AddComponent<WebViewObject>();
		webViewObject.Init(
			ct: (msg) => {
				Debug.Log(string.Format("CallFromJS[{0}]", msg));
			},
			ld: OnLoadComplete,
			ler: OnLoadError
			);
	}
	
	public void Load (bool visible = true)
	{
		webViewObject.LoadURL(Url);
		webViewObject.SetScrollable(true);
		webViewObject.SetVisibility(visible);
		// On macOS and iOS, a window.Unity.call function is defined on page load. It sends a
		// message by adding and removing an iframe whose src uses the unity: scheme. The click
		// hook injected afterwards depends on that function.
		switch(Application.platform)
		{
		case RuntimePlatform.OSXEditor:
		case RuntimePlatform.OSXPlayer:
		case RuntimePlatform.IPhonePlayer:
			webViewObject.EvaluateJS(
				"window.addEventListener('load', function() {" +
				"	window.Unity = {" +
				"		call:function(msg) {" +
				"			var iframe = document.createElement('IFRAME');" +
				"			iframe.setAttribute('src', 'unity:' + msg);" +
				"			document.documentElement.appendChild(iframe);" +
				"			iframe.parentNode.removeChild(iframe);" +
				"			iframe = null;" +
				"		}" +
				"	}}, false);");
			break;
		}
		
		 // NOTE: depending on the situation, you might prefer
         // the 'iframe' approach.
         // cf. https://github.com/gree/unity-webview/issues/189
		webViewObject.EvaluateJS(
			"window.addEventListener('load', function() {" +
			"	window.addEventListener('click', function() {" +
			"		Unity.call('clicked');" +
			"	}, false);}, false);");
	}
	
	public void SetVisible (bool visible)
	{
		// The null check lets SetVisible be called before Initialize.
		if(webViewObject != null)
		{
			webViewObject.SetVisibility (visible);
		}
	}
	
	protected virtual void OnLoadComplete ()
	{
		Debug.Log("[WebView]OnLoadComplete");
	}
	protected virtual void OnLoadError (int   errorCode, string  errorDomain, string  errorMessage)
	{
		var msg = string.Format ("[WebView]OnError: errorCode={0} errorDomain={1} errorMessage={2}", errorCode, errorDomain, errorMessage);
		Debug.Log (msg);
	}
}
