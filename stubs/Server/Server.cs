// Stand-in for the game server's HTTP front: answers the API, the bundles and the web pages on 127.0.0.1, reached as an HTTP proxy.
using System;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Microsoft.Extensions.Logging;

namespace BeatServer
{
	public static class Server
	{
		static int Main(string[] args)
		{
			int port;
			if (args.Length < 1 || !int.TryParse(args[0], out port)) {
				Console.Error.WriteLine("usage: Server <port> [players file]");
				return 2;
			}
			Start(port, args.Length > 1 ? args[1] : null);
			Console.WriteLine("server listening on 127.0.0.1:" + port);
			Thread.Sleep(Timeout.Infinite);
			return 0;
		}

		public static IDisposable Start(int port, string savePath = null)
		{
			var builder = WebApplication.CreateSlimBuilder();
			builder.Logging.ClearProviders();
			builder.Services.AddSingleton<IHostLifetime, NoLifetime>();
			builder.WebHost.UseUrls("http://127.0.0.1:" + port);
			var app = builder.Build();
			var game = new Game(savePath);
			app.Run(c => Answer(game, c));
			app.StartAsync().Wait();
			return app;
		}

		// No console lifetime: signals end the program as usual, and tests keep their own.
		class NoLifetime : IHostLifetime
		{
			public Task WaitForStartAsync(CancellationToken t) => Task.CompletedTask;
			public Task StopAsync(CancellationToken t) => Task.CompletedTask;
		}

		// Routes on the path alone: .../<controller>/<action>[/<file>.unity3d] and .../pages/<name>.
		static Task Answer(Game game, HttpContext c)
		{
			var seg = c.Request.Path.Value.Split('/', StringSplitOptions.RemoveEmptyEntries);
			var q = new Query(c.Request.Query);
			string type = "application/json; charset=utf-8";
			byte[] body;
			int pages = Array.IndexOf(seg, "pages");
			lock (game) {
				if (pages >= 0 && pages == seg.Length - 2) {
					body = game.Page(seg[pages + 1]);
					type = "text/html; charset=utf-8";
					if (body == null) {
						c.Response.StatusCode = 404;
						body = Encoding.UTF8.GetBytes("<html><head><title>Not Found</title></head><body>Not Found</body></html>");
					}
				} else if (seg.Length >= 3 && seg[^1].EndsWith(".unity3d")) {
					body = game.Bundle(seg[^3] + "/" + seg[^2], q);
					if (body[0] != '{') type = "application/octet-stream";
				} else if (seg.Length >= 2 && seg[^2] + "/" + seg[^1] == "musics/audio") {
					body = game.RawAudio(q);
					if (body[0] != '{') type = "audio/wav";
				} else {
					body = game.Api(seg.Length >= 2 ? seg[^2] + "/" + seg[^1] : "", q);
				}
			}
			c.Response.ContentType = type;
			return c.Response.Body.WriteAsync(body, 0, body.Length);
		}
	}

	// Query string as the client writes it: '+' is a space, repeated keys like children_card_id[].
	public class Query
	{
		IQueryCollection _q;
		public Query(IQueryCollection q) { _q = q; }

		public string S(string name) => _q.ContainsKey(name) ? _q[name].ToString() : null;

		public int I(string name)
		{
			int v;
			if (!int.TryParse(S(name), out v)) throw new ApiError(400, "Missing or invalid parameter: " + name);
			return v;
		}

		public int I(string name, int def) => S(name) == null ? def : I(name);

		public int[] Ints(string name) => _q[name].Select(s => {
			int v;
			if (!int.TryParse(s, out v)) throw new ApiError(400, "Invalid parameter: " + name);
			return v;
		}).ToArray();
	}
}
