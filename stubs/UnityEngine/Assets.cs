// Stand-in for the Unity 4 engine's assets: Texture2D, TextAsset, AssetBundle (a zip), WWW (HttpClient), Caching, Resources.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace UnityEngine
{
	public class Texture : Object
	{
		internal int w, h;
		public virtual int width { get { return w; } }
		public virtual int height { get { return h; } }
	}

	public sealed class Texture2D : Texture
	{
		public Texture2D(int width, int height) { w = width; h = height; }

		/// <summary>A texture of the PNG's size (read from its header), or null when the bytes are no PNG.</summary>
		internal static Texture2D FromPng(byte[] b)
		{
			if (b == null || b.Length < 24 || b[0] != 0x89 || b[1] != 'P' || b[2] != 'N' || b[3] != 'G') return null;
			return new Texture2D(b[16] << 24 | b[17] << 16 | b[18] << 8 | b[19], b[20] << 24 | b[21] << 16 | b[22] << 8 | b[23]);
		}
		/// <summary>Nothing reads pixels back here (a drawn texture's colour is GUI.color's), so none are kept.</summary>
		public void SetPixel(int x, int y, Color color) { }
		/// <summary>Would upload SetPixel changes to the GPU; there is none.</summary>
		public void Apply() { }
	}

	public class TextAsset : Object
	{
		readonly byte[] data;
		public TextAsset(string text) { data = Encoding.UTF8.GetBytes(text ?? ""); }
		public TextAsset(byte[] bytes) { data = bytes ?? new byte[0]; }
		public byte[] bytes { get { return data; } }
		public string text { get { return WWW.Decode(data); } }
		public override string ToString() { return text; }
	}

	public sealed class AssetBundle : Object
	{
		readonly List<Object> assets;
		AssetBundle(List<Object> assets) { this.assets = assets; }

		/// <summary>An asset from a file's bytes by its extension: .png, .wav, .txt/.json, .bytes.</summary>
		internal static Object Asset(string name, string extension, byte[] data)
		{
			Object a;
			switch (extension.ToLowerInvariant()) {
				case ".png": a = Texture2D.FromPng(data); break;
				case ".wav": a = AudioClip.FromWav(name, data); break;
				case ".txt": case ".json": case ".bytes": a = new TextAsset(data); break;
				default: return null;
			}
			if (a != null) a.name = name;
			return a;
		}

		/// <summary>The bundle held in a zip's bytes (first entry = mainAsset), or null when they are no zip.</summary>
		internal static AssetBundle Parse(byte[] bytes)
		{
			if (bytes == null) return null;
			try {
				using (var zip = new ZipArchive(new MemoryStream(bytes), ZipArchiveMode.Read)) {
					var list = new List<Object>();
					foreach (ZipArchiveEntry e in zip.Entries) {
						var data = new MemoryStream();
						using (Stream s = e.Open()) s.CopyTo(data);
						Object a = Asset(Path.GetFileNameWithoutExtension(e.Name), Path.GetExtension(e.Name), data.ToArray());
						if (a != null) list.Add(a);
					}
					return new AssetBundle(list);
				}
			} catch (Exception) {
				return null;
			}
		}

		public Object mainAsset { get { return destroyed || assets.Count == 0 ? null : assets[0]; } }
		public Object Load(string name) { return Load(name, typeof(Object)); }
		public Object Load(string name, Type type)
		{
			return destroyed ? null : assets.FirstOrDefault(a => string.Equals(a.name, name, StringComparison.OrdinalIgnoreCase) && type.IsInstanceOfType(a));
		}
		public Object[] LoadAll() { return destroyed ? new Object[0] : assets.ToArray(); }
		public Object[] LoadAll(Type type) { return LoadAll().Where(type.IsInstanceOfType).ToArray(); }
		public bool Contains(string name) { return Load(name) != null; }
		public void Unload(bool unloadAllLoadedObjects)
		{
			if (unloadAllLoadedObjects) foreach (Object a in assets) a.destroyed = true;
			destroyed = true;
		}
		public static AssetBundleCreateRequest CreateFromMemory(byte[] binary)
		{
			// The bytes are parsed at once and must be a zip, so a real Unity bundle gives a null
			// assetBundle here; Unity decodes its own bundle format in the background.
			return new AssetBundleCreateRequest { assetBundle = Parse(binary), readyFrame = Time.frameCount + 1 };
		}
	}

	public sealed class AssetBundleCreateRequest : AsyncOperation
	{
		public AssetBundle assetBundle { get; internal set; }
	}

	public sealed class WWW : IDisposable
	{
		static readonly HttpClient http = new HttpClient();
		readonly CancellationTokenSource cancel = new CancellationTokenSource();
		readonly string cachePath;
		volatile bool done;
		AssetBundle bundle;
		bool parsed;

		public WWW(string url) : this(url, (string)null) { }
		WWW(string url, string cachePath)
		{
			this.url = url;
			this.cachePath = cachePath;
			Task.Run(Fetch);
		}
		WWW(string url, byte[] cached)
		{
			this.url = url;
			bytes = cached;
			progress = uploadProgress = 1f;
			done = true;
		}

		async Task Fetch()
		{
			try {
				using (HttpResponseMessage r = await http.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cancel.Token)) {
					var headers = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
					foreach (var h in r.Headers.Concat(r.Content.Headers)) headers[h.Key.ToUpperInvariant()] = string.Join(", ", h.Value);
					headers["STATUS"] = "HTTP/" + r.Version + " " + (int)r.StatusCode + " " + r.ReasonPhrase;
					responseHeaders = headers;
					uploadProgress = 1f;
					long? total = r.Content.Headers.ContentLength;
					var data = new MemoryStream();
					using (Stream s = await r.Content.ReadAsStreamAsync(cancel.Token)) {
						var buffer = new byte[16384];
						int n;
						while ((n = await s.ReadAsync(buffer, 0, buffer.Length, cancel.Token)) > 0) {
							data.Write(buffer, 0, n);
							if (total > 0) progress = Math.Min(0.99f, (float)data.Length / total.Value);
						}
					}
					bytes = data.ToArray();
					if (!r.IsSuccessStatusCode) {
						error = (int)r.StatusCode + " " + r.ReasonPhrase;
					} else if (cachePath != null) {
						bundle = AssetBundle.Parse(bytes);
						parsed = true;
						if (bundle != null) {
							Directory.CreateDirectory(Path.GetDirectoryName(cachePath));
							File.WriteAllBytes(cachePath, bytes);
						}
					}
				}
			} catch (Exception e) {
				error = e is OperationCanceledException ? "aborted" : (e.InnerException ?? e).Message;
			}
			progress = 1f;
			done = true;
		}

		internal static string Decode(byte[] data)
		{
			if (data == null) return "";
			int bom = data.Length >= 3 && data[0] == 0xEF && data[1] == 0xBB && data[2] == 0xBF ? 3 : 0;
			return Encoding.UTF8.GetString(data, bom, data.Length - bom);
		}

		public string url { get; private set; }
		public bool isDone { get { return done; } }
		public float progress { get; private set; }
		public float uploadProgress { get; private set; }
		/// <summary>Null on success; the failure, or "code reason" for a non-2xx status.</summary>
		public string error { get; private set; }
		public byte[] bytes { get; private set; }
		public string text { get { return done ? Decode(bytes) : ""; } }
		public Dictionary<string, string> responseHeaders { get; private set; } = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);
		public AssetBundle assetBundle
		{
			get {
				if (done && !parsed) {
					parsed = true;
					bundle = AssetBundle.Parse(bytes);
				}
				return bundle;
			}
		}
		public Texture2D texture { get { return done ? Texture2D.FromPng(bytes) : null; } }
		/// <summary>The downloaded bytes as a PCM WAV clip; ready to play once the download is done.</summary>
		public AudioClip GetAudioClip(bool threeD, bool stream = false, AudioType audioType = AudioType.UNKNOWN) { return AudioClip.FromWww(this); }
		public void Dispose() { cancel.Cancel(); }

		/// <summary>UTF-8 percent-encoding; space becomes '+'.</summary>
		public static string EscapeURL(string s)
		{
			var sb = new StringBuilder();
			foreach (byte b in Encoding.UTF8.GetBytes(s)) {
				if (b == ' ') sb.Append('+');
				else if (b < 128 && (char.IsLetterOrDigit((char)b) || "-_.~".IndexOf((char)b) >= 0)) sb.Append((char)b);
				else sb.Append('%').Append(b.ToString("X2"));
			}
			return sb.ToString();
		}

		/// <summary>Served from the disk cache when this url and version are stored there; downloaded (and stored) otherwise.</summary>
		public static WWW LoadFromCacheOrDownload(string url, int version)
		{
			string path = Caching.PathFor(url, version);
			if (Caching.enabled && File.Exists(path)) return new WWW(url, File.ReadAllBytes(path));
			return new WWW(url, Caching.enabled ? path : null);
		}
	}

	/// <summary>The asset bundle disk cache under Engine.DataPath, keyed by URL and version.</summary>
	public sealed class Caching
	{
		static string Folder { get { return Path.Combine(Engine.DataPath, "Cache"); } }
		internal static string PathFor(string url, int version)
		{
			return Path.Combine(Folder, Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes(url))) + "_" + version);
		}
		public static bool enabled { get; set; } = true;
		public static bool ready { get { return Directory.CreateDirectory(Folder).Exists; } }
		public static bool IsVersionCached(string url, int version) { return File.Exists(PathFor(url, version)); }
		public static bool CleanCache()
		{
			if (Directory.Exists(Folder)) Directory.Delete(Folder, true);
			return true;
		}
	}

	public static class Resources
	{
		internal static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>(StringComparer.OrdinalIgnoreCase);

		public static Object Load(string path) { return Load(path, typeof(Object)); }
		/// <summary>A file under Engine.ResourcesPath (path plus .txt/.bytes/.json/.wav/.png), else the host's prefab.</summary>
		public static Object Load(string path, Type type)
		{
			Object o;
			if (!cache.TryGetValue(path, out o) || o == null) {
				// The first file with that name, in ordinal order, that makes an asset is kept and
				// cached whatever its type, so a type that does not match gives null even when
				// another file with that name would match; Unity returns the asset of the
				// requested type.
				o = FromFile(path) ?? Engine.Prefab(path);
				if (o != null) cache[path] = o;
			}
			return type.IsInstanceOfType(o) ? o : null;
		}

		static Object FromFile(string path)
		{
			string dir = Path.Combine(Engine.ResourcesPath, Path.GetDirectoryName(path) ?? ""), name = Path.GetFileName(path);
			if (!Directory.Exists(dir)) return null;
			foreach (string f in Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal)) {
				if (!string.Equals(Path.GetFileNameWithoutExtension(f), name, StringComparison.OrdinalIgnoreCase)) continue;
				Object a = AssetBundle.Asset(Path.GetFileNameWithoutExtension(f), Path.GetExtension(f), File.ReadAllBytes(f));
				if (a != null) return a;
			}
			return null;
		}
	}
}
