// Stand-in for the game server's master data: the shapes of the files under Data/ (merged into one object at start).
using System.Collections.Generic;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace BeatServer
{
	public class Data
	{
		public StartData Start;
		public int StaminaRecovery, InviteCoin, Version, TitleMusic;
		public int[] Levels, CardLevels, LoginBonus;
		public Dictionary<string, int> Exp, EvolvePoint, LotWeight;
		public Dictionary<string, double> RankExp;
		public Dictionary<string, double[]> CardBonus;
		public double SpeedBonus, LevelBonus, BonusPlus;
		public string LoginMessage, UrlScheme;
		public string[] Tips;
		public MessageData[] Messages;
		public CoinData[] Coins;
		public CardData[] Cards;
		public ShopData[] Shop;
		public MusicData[] Musics;
		public Dictionary<string, string[]> Charts;
		public Dictionary<string, string> Pages;

		public static readonly JsonSerializerOptions Options = new JsonSerializerOptions {
			PropertyNamingPolicy = JsonNamingPolicy.SnakeCaseLower, IncludeFields = true
		};

		public static Data Load()
		{
			var all = new JsonObject();
			var asm = typeof(Data).Assembly;
			foreach (var name in asm.GetManifestResourceNames()) {
				using (var s = asm.GetManifestResourceStream(name)) {
					foreach (var kv in JsonNode.Parse(s).AsObject()) all[kv.Key] = kv.Value.DeepClone();
				}
			}
			return all.Deserialize<Data>(Options);
		}
	}

	public class StartData { public int Coin, CardBox, Card; public int[] Musics; public Dictionary<int, int> Items; }
	public class MessageData { public int Id, Card, ShopItem; public string Title, Body, Present; }
	public class CoinData { public int Id, Price, Amount; public string Name, Product; }
	public class CardData { public int Id, Music; public string Rank, Character, Name, Description; }
	public class ShopData { public int Id, Shop, Price, Coin, Item, Count, Cards, Box, Music; public string Name, Product; public string[] Ranks; }
	public class MusicData { public int Id, Length; public uint Release; public string Title, Ruby, Lyricist, Composer, Arranger, Description; public string[] Notes; }
}
