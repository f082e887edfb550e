// The start: hands the scene table to the engine, loads the start scene (or the one named on the command
// line), runs the frames and reads the typed commands that stand in for the touch screen.
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

static class Program
{
	static int Main(string[] args)
	{
		SceneTable.Install();
		// The phone's screen, BEAT_SCREEN=WIDTHxHEIGHT (640x960 when unset).
		string[] screen = (Environment.GetEnvironmentVariable("BEAT_SCREEN") ?? "640x960").Split('x');
		Engine.SetScreen(int.Parse(screen[0]), int.Parse(screen[1]));
		// The game's log goes to standard error; what a player would see (OpenURL...) to standard output.
		Engine.Output = line => (line.StartsWith("[") ? Console.Error : Console.Out).WriteLine(line);
		Engine.LoadScene(args.Length > 0 ? args[0] : BeatConfig.StartSceneName);
		var lines = new BlockingCollection<string>();
		new Thread(() => {
			string line;
			while ((line = Console.ReadLine()) != null) lines.Add(line);
			lines.CompleteAdding();
		}) { IsBackground = true }.Start();
		var commands = new Commands(Console.Out);
		while (!Engine.QuitRequested) {
			string line;
			if (lines.TryTake(out line)) {
				if (!commands.Run(line)) break;
			} else if (lines.IsCompleted) {
				break;
			} else {
				Engine.Step();
			}
		}
		return 0;
	}
}
