using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using LitJson;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One server stand-in for the whole test run on a free loopback port, reached as the client's HTTP proxy
/// (the setting the README's start uses), the host's scene table, and a fresh engine and data folder for
/// each test. Tests drive the game with the host's own commands.
/// </summary>
public abstract class Fixture : IDisposable
{
	static readonly IDisposable server;
	protected readonly StringBuilder log = new StringBuilder();
	readonly StringWriter output = new StringWriter();
	readonly Commands commands;

	static Fixture()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		server = BeatServer.Server.Start(port);
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
		SceneTable.Install();
	}

	protected Fixture()
	{
		Engine.DataPath = Path.Combine(Path.GetTempPath(), "beat-tests", Guid.NewGuid().ToString("N"));
		Engine.Output = line => { lock (log) log.AppendLine(line); };
		Restart();
		commands = new Commands(output);
	}

	/// <summary>A fresh engine, as at the game's start on this device (its data folder kept), with the language loaded.</summary>
	protected static void Restart()
	{
		Engine.Reset();
		new GameObject("Language").AddComponent<NGUIExLocalization>();
	}

	public void Dispose()
	{
		Engine.Reset();
		if (Directory.Exists(Engine.DataPath)) Directory.Delete(Engine.DataPath, true);
	}

	/// <summary>A finished GET of an API path, as BeatAPI sends it.</summary>
	protected static WWW Get(string pathAndQuery)
	{
		var www = new WWW(BeatConfig.ApiServer + pathAndQuery);
		for (int i = 0; i < 500 && !www.isDone; i++) Thread.Sleep(10);
		return www;
	}

	/// <summary>The answer to a GET of an API path for the game's session.</summary>
	protected static string Api(string pathAndQuery)
	{
		return Get(pathAndQuery + "&sid=" + BeatPrefs.GetSessionId()).text;
	}

	/// <summary>A nickname no player has yet.</summary>
	protected static string NewName()
	{
		return "p" + Guid.NewGuid().ToString("N").Substring(0, 8);
	}

	/// <summary>A new player made on the server, whose session the game then uses; returns its nickname.</summary>
	protected static string Register()
	{
		string name = NewName();
		BeatPrefs.SetSessionId(((LoginResult)new LoginResult().CreateNew(Get("users/login?nickname=" + name))).sid);
		return name;
	}

	/// <summary>The server's view of the player of that session (the game's when none is given), read without the game's parser.</summary>
	protected static UserInfo User(string sid = null)
	{
		return JsonMapper.ToObject<UserInfo>(Get("users/show?detail=1&sid=" + (sid ?? BeatPrefs.GetSessionId())).text);
	}

	/// <summary>Loads a scene as the host's start does and runs its first frame.</summary>
	protected static void Load(string scene)
	{
		Engine.LoadScene(scene);
		Engine.Step();
	}

	/// <summary>Runs host commands, one a line; returns what they printed (show...).</summary>
	protected string Run(params string[] lines)
	{
		var before = output.ToString().Length;
		foreach (string line in lines) commands.Run(line);
		return output.ToString().Substring(before);
	}

	protected static bool WaitFor(Func<bool> condition, float seconds = 10f)
	{
		return Engine.RunUntil(condition, seconds);
	}

	/// <summary>The text of the active label on the object of that name, or null.</summary>
	protected static string Label(string name)
	{
		GameObject go = Commands.Find(name);
		return go == null ? null : go.GetComponent<UILabel>().text;
	}

	/// <summary>The shown message box's text without colour tags, or null when no box shows.</summary>
	protected static string Box()
	{
		return BeatMessageBox.IsShow ? Regex.Replace(Label("Message"), @"\[[0-9a-fA-F]{6}\]|\[-\]", "").Replace('\u00a0', ' ') : null;
	}

	/// <summary>A localized text with its written \n as line breaks.</summary>
	protected static string Text(string key)
	{
		return Localization.instance.Get(key).Replace("\\n", "\n");
	}
}
