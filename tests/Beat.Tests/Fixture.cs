using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// One server stand-in for the whole test run on a free loopback port, reached as the client's HTTP proxy
/// (the setting the README's start uses), and a fresh engine and data folder for each test.
/// </summary>
public abstract class Fixture : IDisposable
{
	static readonly IDisposable server;

	static Fixture()
	{
		var listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		int port = ((IPEndPoint)listener.LocalEndpoint).Port;
		listener.Stop();
		server = BeatServer.Server.Start(port);
		Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
	}

	protected Fixture()
	{
		Engine.Reset();
		Engine.DataPath = Path.Combine(Path.GetTempPath(), "beat-tests", Guid.NewGuid().ToString("N"));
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
}
