// Stand-in for the unity-webview plug-in's WebViewObject: fetches the page over HTTP and keeps what a viewer would show.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
	static readonly HttpClient http = new HttpClient();

	public string url;
	public int status;
	public string title;
	public int textLength;
	public int left, top, right, bottom;
	public bool visible;
	public bool scrollable;
	// Scripts handed to EvaluateJS; no script engine runs them.
	public List<string> scripts = new List<string>();

	Action<string> mCallFromJS;
	Action mLoaded;
	Action<int, string, string> mError;
	Task<HttpResponseMessage> mRequest;

	public void Init(Action<string> ct = null, Action ld = null, Action<int, string, string> ler = null)
	{
		mCallFromJS = ct;
		mLoaded = ld;
		mError = ler;
	}

	public void LoadURL(string url)
	{
		this.url = url;
		status = 0;
		title = null;
		textLength = 0;
		mRequest = Task.Run(async () => {
			HttpResponseMessage r = await http.GetAsync(url);
			await r.Content.LoadIntoBufferAsync();
			return r;
		});
	}

	public void EvaluateJS(string js) { scripts.Add(js); }

	public void SetMargins(int left, int top, int right, int bottom)
	{
		this.left = left;
		this.top = top;
		this.right = right;
		this.bottom = bottom;
	}

	public void SetVisibility(bool v) { visible = v; }

	public void SetScrollable(bool v) { scrollable = v; }

	// Any HTTP answer is a loaded page, as in a browser; only a failed connection is an error.
	void Update()
	{
		if (mRequest == null || !mRequest.IsCompleted) return;
		Task<HttpResponseMessage> done = mRequest;
		mRequest = null;
		if (done.IsFaulted) {
			Exception e = done.Exception.GetBaseException();
			if (mError != null) mError(-1, "NSURLErrorDomain", e.Message);
			return;
		}
		status = (int)done.Result.StatusCode;
		string page = done.Result.Content.ReadAsStringAsync().Result;
		Match m = Regex.Match(page, @"<title[^>]*>(.*?)</title>", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		title = m.Success ? m.Groups[1].Value.Trim() : null;
		textLength = page.Length;
		if (mLoaded != null) mLoaded();
	}
}
