// Stand-in for the game server's downloads: asset bundles (zips of blank PNGs, generated WAV clips, note charts, the key, the AES-wrapped play clip), raw audio and web pages.
using System;
using System.Buffers.Binary;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

namespace BeatServer
{
	public partial class Game
	{
		const int Rate = 8000;
		byte[] _key, _iv;
		string _keyText;

		// The bundle key: made at the first start and kept at keyPath (when given), so that the play clips a client
		// has cached, whose version follows the key, stay valid across starts.
		void InitAssets(string keyPath)
		{
			if (keyPath != null && File.Exists(keyPath)) {
				_keyText = File.ReadAllText(keyPath);
			} else {
				_keyText = string.Join(",", RandomNumberGenerator.GetBytes(16)) + "\n" + string.Join(",", RandomNumberGenerator.GetBytes(16));
				if (keyPath != null) File.WriteAllText(keyPath, _keyText);
			}
			string[] lines = _keyText.Split('\n');
			_key = lines[0].Split(',').Select(byte.Parse).ToArray();
			_iv = lines[1].Split(',').Select(byte.Parse).ToArray();
		}

		// Bundle version: positive, below 2^31, changing with what it is made from.
		static uint Version(string what, int id) => (BinaryPrimitives.ReadUInt32LittleEndian(SHA1.HashData(Encoding.UTF8.GetBytes(what + "#" + id))) & 0x7FFFFFFF) | 1;

		public byte[] Bundle(string path, Query q)
		{
			try {
				switch (path) {
				case "musics/mybgm":
					Session(q);
					return Zip(("encryption_key.txt", Encoding.ASCII.GetBytes(_keyText)));
				case "musics/audio": {
					var m = Music(q.I("music_id"));
					var type = q.S("audio_type");
					if (type == "preview") return Zip(("preview_" + m.Id + ".wav", Wav(m.Id, Math.Min(3, m.Length))));
					if (type != "play") break;
					using (var aes = Aes.Create()) {
						aes.Key = _key;
						return Zip(("EncryptedData.bytes", aes.EncryptCbc(Zip(("play_" + m.Id + ".wav", Wav(m.Id, m.Length))), _iv)));
					}
				}
				case "musics/note": {
					var m = Music(q.I("music_id"));
					return Zip(Enumerable.Range(0, 3).Select(i => (m.Id + "_" + Difficulties[i] + ".txt", Encoding.ASCII.GetBytes(Chart(D.Charts[m.Notes[i]])))).ToArray());
				}
				case "musics/image":
					return Images("music", Music(q.I("music_id")).Id, q.S("img_type"));
				case "cards/image":
					return Images("card", CardData(q.I("card_id")).Id, q.S("img_type"));
				case "shop_items/image":
					return Images("item", ShopItem(q.I("shop_item_id")).Id, q.S("img_type"));
				case "starts/image":
					return Zip(("title.png", Png(640, 960)));
				}
				throw new ApiError(404, "No such asset: " + path);
			} catch (ApiError e) {
				return ErrorBody(e);
			}
		}

		// The streamed-audio URL: the song's clip as plain WAV bytes.
		public byte[] RawAudio(Query q)
		{
			try {
				var m = Music(q.I("music_id"));
				return Wav(m.Id, m.Length);
			} catch (ApiError e) {
				return ErrorBody(e);
			}
		}

		public byte[] Page(string name)
		{
			string body;
			if (!D.Pages.TryGetValue(name.ToLowerInvariant(), out body)) return null;
			return Encoding.UTF8.GetBytes("<!DOCTYPE html><html><head><meta charset=\"utf-8\"><title>" + name + "</title></head><body>" + body + "</body></html>");
		}

		// A music background bundle holds two images for the slideshow.
		static byte[] Images(string what, int id, string type)
		{
			var name = what + "_" + id + "_" + type;
			switch (type) {
			case "thumb": return Zip((name + ".png", Png(128, 128)));
			case "mid": return Zip((name + ".png", Png(256, 256)));
			case "original": return Zip((name + ".png", Png(480, 640)));
			case "description": return Zip((name + ".png", Png(480, 320)));
			case "background": {
				var png = Png(640, 960);
				return Zip((name + "_1.png", png), (name + "_2.png", png));
			}
			}
			throw new ApiError(404, "No such image type: " + type);
		}

		// Chart text for the note lines "type lane time [length [slideTo]]"; ids are 1-based line numbers.
		static string Chart(string[] notes)
		{
			var sb = new StringBuilder("[HEAD]\nversion 1\nbpm 120.0\nmarginTop 0\nofsTime 0.0\nnum " + notes.Length + "\ntempoChangeNum 0\n[END]\n[DATA]\n");
			for (int i = 0; i < notes.Length; i++) {
				var t = notes[i].Split(' ');
				sb.Append("index " + i + " id " + (i + 1) + " type " + t[0] + " lane " + t[1] + " time " + t[2]
					+ " length " + (t.Length > 3 ? t[3] : "0.0") + " slide " + (t.Length > 4 ? t[4] : "0") + "\n");
			}
			return sb.Append("[END]\n").ToString();
		}

		static byte[] Zip(params (string Name, byte[] Bytes)[] entries)
		{
			var ms = new MemoryStream();
			using (var zip = new ZipArchive(ms, ZipArchiveMode.Create, true)) {
				foreach (var e in entries) {
					using (var s = zip.CreateEntry(e.Name, CompressionLevel.Fastest).Open()) s.Write(e.Bytes);
				}
			}
			return ms.ToArray();
		}

		// 8-bit mono PCM: a short beep every half second, pitched by the song id.
		static byte[] Wav(int id, int seconds)
		{
			int n = Rate * seconds;
			var ms = new MemoryStream();
			var w = new BinaryWriter(ms);
			w.Write(Encoding.ASCII.GetBytes("RIFF"));
			w.Write(36 + n);
			w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
			w.Write(16);
			w.Write((short)1);
			w.Write((short)1);
			w.Write(Rate);
			w.Write(Rate);
			w.Write((short)1);
			w.Write((short)8);
			w.Write(Encoding.ASCII.GetBytes("data"));
			w.Write(n);
			for (int i = 0; i < n; i++) w.Write((byte)(i % (Rate / 2) < Rate / 20 && i / (8 + id) % 2 == 0 ? 168 : 128));
			return ms.ToArray();
		}

		// Blank light-grey 8-bit greyscale PNG.
		static byte[] Png(int width, int height)
		{
			var raw = new byte[(width + 1) * height];
			for (int i = 0; i < raw.Length; i++) raw[i] = (byte)(i % (width + 1) == 0 ? 0 : 0xC0);
			var z = new MemoryStream();
			using (var zs = new ZLibStream(z, CompressionLevel.Optimal, true)) zs.Write(raw);
			var header = new byte[13];
			BinaryPrimitives.WriteInt32BigEndian(header, width);
			BinaryPrimitives.WriteInt32BigEndian(header.AsSpan(4), height);
			header[8] = 8;
			var ms = new MemoryStream();
			ms.Write(new byte[] { 137, 80, 78, 71, 13, 10, 26, 10 });
			Chunk(ms, "IHDR", header);
			Chunk(ms, "IDAT", z.ToArray());
			Chunk(ms, "IEND", new byte[0]);
			return ms.ToArray();
		}

		static void Chunk(Stream s, string type, byte[] data)
		{
			var typed = Encoding.ASCII.GetBytes(type).Concat(data).ToArray();
			var b = new byte[4];
			BinaryPrimitives.WriteInt32BigEndian(b, data.Length);
			s.Write(b);
			s.Write(typed);
			uint crc = 0xFFFFFFFF;
			foreach (var x in typed) {
				crc ^= x;
				for (int k = 0; k < 8; k++) crc = (crc >> 1) ^ (0xEDB88320 & (0 - (crc & 1)));
			}
			BinaryPrimitives.WriteUInt32BigEndian(b, ~crc);
			s.Write(b);
		}
	}
}
