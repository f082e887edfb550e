// Stand-in for the game server's logic: players, songs, cards, shop, messages and rankings kept in memory, every answer computed from the request and that state.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;

namespace BeatServer
{
	public class ApiError : Exception
	{
		public readonly int Code;
		public readonly Dictionary<string, object> Extra;
		public ApiError(int code, string message, Dictionary<string, object> extra = null) : base(message) { Code = code; Extra = extra; }
	}

	class Player
	{
		public string Nickname, Password, Sid, InvitationId, Token;
		public int Coin, Stamina, Exp, CardBox, MyCard, LoginDays, NextCard = 1, DrawMusic, LastMusic;
		public long StaminaTime, LastDay = -1;
		public bool Invited, BonusPlus;
		public List<Card> Cards = new List<Card>();
		public SortedDictionary<int, Score> Musics = new SortedDictionary<int, Score>();
		public Dictionary<int, int> Items, Paid = new Dictionary<int, int>();
		public HashSet<int> Got = new HashSet<int>();
		public List<Message> Messages = new List<Message>();
	}

	class Card { public int Ucid, Id, Level = 1, Point, Evolved; }
	// All-time best, and the best of the current day, week and month (0 once the period's key has moved on).
	class Score { public int Best; public int[] High = new int[3]; public long[] Key = new long[3]; }
	class Message { public MessageData Data; public string Time; public int Opened, Accepted; public List<Card> Got = new List<Card>(); }

	public partial class Game
	{
		const int MaxStamina = 5;
		static readonly string[] Difficulties = { "EASY", "NORMAL", "HARD" };
		static readonly string[] Periods = { "day", "week", "month" };

		static readonly JsonSerializerOptions Json = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
		readonly Data D = Data.Load();
		readonly Random _rand = new Random();
		readonly List<Player> _players = new List<Player>();
		readonly Dictionary<string, Player> _sids = new Dictionary<string, Player>();
		// A player may have changed since the players were last written: set by Session and NewSid, which every call that changes one goes through.
		bool _changed;
		readonly Dictionary<string, Func<Query, object>> _api;

		// savePath: where the players are kept between starts, the bundle key beside them (none: in memory only).
		public Game(string savePath = null)
		{
			_savePath = savePath;
			InitAssets(savePath == null ? null : savePath + ".key");
			LoadPlayers();
			_api = new Dictionary<string, Func<Query, object>> {
				["users/login"] = Login, ["users/reissue"] = Reissue, ["users/show"] = Show, ["users/invite"] = Invite,
				["users/stamina"] = UseStamina, ["users/login_bonus"] = LoginBonus, ["users/present"] = Present,
				["users/update"] = Update, ["musics/list"] = MusicList, ["musics/show"] = MusicShow, ["musics/buy"] = BuyMusic,
				["musics/send_result"] = SendResult, ["musics/lots_card"] = LotsCard, ["rankings/list"] = RankingList,
				["cards/list"] = CardList, ["cards/show"] = CardShow, ["cards/set_own"] = SetOwn, ["cards/evolute"] = Evolute,
				["play_items/use"] = UseItems, ["messages/list"] = MessageList, ["messages/show"] = MessageShow,
				["coins/list"] = CoinList, ["coins/buy"] = BuyCoin, ["shop_items/list"] = ShopList,
				["shop_items/show"] = ShopShow, ["shop_items/buy"] = BuyShopItem, ["pushes/regist"] = Regist,
				["starts/image"] = q => new { last_changed_time = Version("title", 0) },
				["starts/audio"] = TitleMusic,
				["tips/list"] = q => new { body = D.Tips.Select(t => new { body = t }).ToArray() },
			};
		}

		readonly string _savePath;
		static readonly JsonSerializerOptions Store = new JsonSerializerOptions { IncludeFields = true };

		void LoadPlayers()
		{
			if (!File.Exists(_savePath)) return;
			_players.AddRange(JsonSerializer.Deserialize<List<Player>>(File.ReadAllText(_savePath), Store));
			foreach (Player p in _players) _sids[p.Sid] = p;
		}

		public byte[] Api(string path, Query q)
		{
			try {
				Func<Query, object> f;
				if (!_api.TryGetValue(path, out f)) throw new ApiError(404, "No such API: " + path);
				byte[] answer = JsonSerializer.SerializeToUtf8Bytes(f(q), Json);
				if (_savePath != null && _changed) {
					File.WriteAllText(_savePath, JsonSerializer.Serialize(_players, Store));
					_changed = false;
				}
				return answer;
			} catch (ApiError e) {
				return ErrorBody(e);
			}
		}

		static byte[] ErrorBody(ApiError e)
		{
			var d = new Dictionary<string, object> { ["error_code"] = e.Code, ["error_messages"] = new[] { e.Message } };
			if (e.Extra != null) foreach (var kv in e.Extra) d[kv.Key] = kv.Value;
			return JsonSerializer.SerializeToUtf8Bytes(d, Json);
		}

		static long Now => DateTimeOffset.UtcNow.ToUnixTimeSeconds();

		// Keys of the current day, week (from Monday) and month, in UTC.
		static long[] PeriodKeys()
		{
			long day = Now / 86400;
			var d = DateTime.UtcNow;
			return new[] { day, (day + 3) / 7, d.Year * 12L + d.Month };
		}

		static int High(Score s, int period) => s.Key[period] == PeriodKeys()[period] ? s.High[period] : 0;

		static void Record(Score s, int score)
		{
			var keys = PeriodKeys();
			s.Best = Math.Max(s.Best, score);
			for (int i = 0; i < 3; i++) {
				if (s.Key[i] != keys[i]) {
					s.Key[i] = keys[i];
					s.High[i] = 0;
				}
				s.High[i] = Math.Max(s.High[i], score);
			}
		}

		// table[level - 1] <= value < table[level]; the last entry only bounds the top level.
		static int Level(int[] table, int value)
		{
			int level = 1;
			while (level < table.Length - 1 && value >= table[level]) level++;
			return level;
		}

		string RandomText(int length, string chars) => new string(Enumerable.Range(0, length).Select(i => chars[_rand.Next(chars.Length)]).ToArray());

		// The player whose session id the query carries, or null.
		Player Known(Query q)
		{
			Player p;
			_sids.TryGetValue(q.S("sid") ?? "", out p);
			return p;
		}

		// Also brings stamina up to date: one point back per recovery interval since the timer started.
		Player Session(Query q)
		{
			Player p = Known(q) ?? throw new ApiError(400, "Unknown session id. Please register or restore your account.");
			_changed = true;
			long n = (Now - p.StaminaTime) / D.StaminaRecovery;
			if (p.Stamina < MaxStamina && n > 0) {
				p.Stamina = (int)Math.Min(MaxStamina, p.Stamina + n);
				p.StaminaTime += n * D.StaminaRecovery;
			}
			return p;
		}

		uint NextRecovery(Player p) => p.Stamina < MaxStamina ? (uint)(p.StaminaTime + D.StaminaRecovery) : 0;

		static void SetStamina(Player p, int value)
		{
			if (p.Stamina >= MaxStamina && value < MaxStamina) p.StaminaTime = Now;
			p.Stamina = value;
		}

		Dictionary<string, object> StaminaJson(Player p) => new Dictionary<string, object> {
			["stamina"] = p.Stamina, ["next_stamina_recovery_time"] = NextRecovery(p), ["used_bonus_plus"] = p.BonusPlus ? 1 : 0
		};

		string NewSid(Player p)
		{
			_changed = true;
			if (p.Sid != null) _sids.Remove(p.Sid);
			p.Sid = Convert.ToHexString(RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
			_sids[p.Sid] = p;
			return p.Sid;
		}

		MusicData Music(int id) => D.Musics.FirstOrDefault(m => m.Id == id) ?? throw new ApiError(404, "No such music: " + id);
		CardData CardData(int id) => D.Cards.FirstOrDefault(c => c.Id == id) ?? throw new ApiError(404, "No such card: " + id);
		ShopData ShopItem(int id) => D.Shop.FirstOrDefault(s => s.Id == id) ?? throw new ApiError(404, "No such shop item: " + id);
		static Card Owned(Player p, int userCardId) => p.Cards.FirstOrDefault(c => c.Ucid == userCardId) ?? throw new ApiError(400, "You do not have this card.");
		static Card MyCard(Player p) => p.Cards.FirstOrDefault(c => c.Ucid == p.MyCard);
		static int Count(Player p, int playItemId) => p.Items.GetValueOrDefault(playItemId);

		static void Room(Player p, int n)
		{
			if (p.Cards.Count + n > p.CardBox) throw new ApiError(400, "Your card box is full.");
		}

		static Card AddCard(Player p, int cardId)
		{
			var c = new Card { Ucid = p.NextCard++, Id = cardId };
			p.Cards.Add(c);
			p.Got.Add(cardId);
			return c;
		}

		CardData Lot(List<CardData> pool)
		{
			int r = _rand.Next(pool.Sum(c => D.LotWeight[c.Rank]));
			foreach (var c in pool) {
				if ((r -= D.LotWeight[c.Rank]) < 0) return c;
			}
			return pool[pool.Count - 1];
		}

		// What a shop item gives: play items, card box room, or a pack of random cards.
		List<Card> Apply(Player p, ShopData item)
		{
			Room(p, item.Cards);
			if (item.Item != 0) p.Items[item.Item] = Count(p, item.Item) + item.Count;
			p.CardBox += item.Box;
			var pool = D.Cards.Where(c => item.Ranks == null || item.Ranks.Contains(c.Rank)).ToList();
			return Enumerable.Range(0, item.Cards).Select(i => AddCard(p, Lot(pool).Id)).ToList();
		}

		// A priced item needs a coins/buy with a receipt first; coin prices come out of the player's coins.
		static void Pay(Player p, ShopData item)
		{
			int paid = p.Paid.GetValueOrDefault(item.Id);
			if (item.Price > 0 && paid == 0) throw new ApiError(400, "This item has not been paid for.");
			if (p.Coin < item.Coin) throw new ApiError(400, "Not enough coins.");
			if (item.Price > 0) p.Paid[item.Id] = paid - 1;
			p.Coin -= item.Coin;
		}

		double Coefficient(Card c)
		{
			var b = D.CardBonus[CardData(c.Id).Rank];
			return Math.Round(b[0] + (c.Level - 1) * b[1], 4);
		}

		object CardJson(Card c) => new {
			user_card_id = c.Ucid, card_id = c.Id, level = c.Level, point = c.Point,
			current_level_sum_point = D.CardLevels[c.Level - 1], next_level_sum_point = D.CardLevels[c.Level],
			evolved_flag = c.Evolved, bonus_coefficient = Coefficient(c)
		};

		static object[] GotJson(IEnumerable<Card> cards) => cards.Select(c => (object)new { user_card_id = c.Ucid, card_id = c.Id }).ToArray();

		// ---- users ----

		object Login(Query q)
		{
			var nickname = (q.S("nickname") ?? "").Trim();
			if (nickname.Length == 0) throw new ApiError(400, "Please enter a nickname.");
			if (_players.Any(x => x.Nickname == nickname)) throw new ApiError(400, "This nickname is already used.");
			string id;
			do id = RandomText(8, "ABCDEFGHJKLMNPQRSTUVWXYZ23456789"); while (_players.Any(x => x.InvitationId == id));
			var p = new Player {
				Nickname = nickname, Password = RandomText(8, "abcdefghijkmnpqrstuvwxyz23456789"), InvitationId = id,
				Coin = D.Start.Coin, Stamina = MaxStamina, CardBox = D.Start.CardBox, Items = new Dictionary<int, int>(D.Start.Items)
			};
			foreach (var m in D.Start.Musics) p.Musics[m] = new Score();
			p.MyCard = AddCard(p, D.Start.Card).Ucid;
			var time = DateTime.UtcNow.ToString("yyyy-MM-dd HH:mm:ss");
			foreach (var m in D.Messages) p.Messages.Add(new Message { Data = m, Time = time });
			_players.Add(p);
			return new { sid = NewSid(p) };
		}

		object Reissue(Query q)
		{
			var p = _players.FirstOrDefault(x => x.Nickname == q.S("nickname") && x.Password == q.S("password"));
			if (p == null) throw new ApiError(400, "Wrong nickname or password.");
			return new { sid = NewSid(p) };
		}

		object Show(Query q)
		{
			var p = Session(q);
			bool detail = q.I("detail", 1) != 0;
			int level = Level(D.Levels, p.Exp);
			var my = MyCard(p);
			return new {
				nickname = p.Nickname, password = p.Password, invitation_id = p.InvitationId, sum_exp = p.Exp, coin = p.Coin,
				stamina = p.Stamina, sum_card_box = p.CardBox, my_user_card_id = p.MyCard,
				my_page_music_id = my == null ? 0 : CardData(my.Id).Music,
				level, current_level_sum_exp = D.Levels[level - 1], next_level_sum_exp = D.Levels[level],
				next_stamina_recovery_time = NextRecovery(p), current_time = (uint)Now,
				cards = detail ? p.Cards.Select(CardJson).ToArray() : null,
				musics = detail ? p.Musics.Select(kv => new {
					music_id = kv.Key, high_score = kv.Value.Best, high_score_day = High(kv.Value, 0),
					high_score_week = High(kv.Value, 1), high_score_month = High(kv.Value, 2)
				}).ToArray() : null,
				play_items = detail ? new[] { 1, 2, 3 }.Select(i => new { play_item_id = i, play_item_number = Count(p, i) }).ToArray() : null
			};
		}

		object Invite(Query q)
		{
			var p = Session(q);
			var from = _players.FirstOrDefault(x => string.Equals(x.InvitationId, (q.S("invitation_id") ?? "").Trim(), StringComparison.OrdinalIgnoreCase));
			if (from == null || from == p) throw new ApiError(400, "Unknown invitation id.");
			if (p.Invited) throw new ApiError(400, "You have already been invited.");
			p.Invited = true;
			p.Coin += D.InviteCoin;
			from.Coin += D.InviteCoin;
			return new { };
		}

		object UseStamina(Query q)
		{
			var p = Session(q);
			int n = q.I("reduce_count");
			if (n < 0 || n > p.Stamina) throw new ApiError(400, "Not enough stamina.", StaminaJson(p));
			SetStamina(p, p.Stamina - n);
			return StaminaJson(p);
		}

		object LoginBonus(Query q)
		{
			var p = Session(q);
			long day = Now / 86400;
			if (p.LastDay == day) return new { shop_item_id = 0, shop_item_name = "", login_day_count = p.LoginDays, login_message = "" };
			var item = ShopItem(D.LoginBonus[p.LoginDays % D.LoginBonus.Length]);
			Apply(p, item);
			p.LastDay = day;
			p.LoginDays++;
			return new {
				shop_item_id = item.Id, shop_item_name = item.Name, login_day_count = p.LoginDays,
				login_message = string.Format(D.LoginMessage, p.LoginDays, item.Name)
			};
		}

		object Present(Query q)
		{
			var p = Session(q);
			int id = q.I("present_id");
			var m = p.Messages.FirstOrDefault(x => x.Data.Id == id && (x.Data.Card != 0 || x.Data.ShopItem != 0)) ?? throw new ApiError(404, "No such present.");
			if (m.Accepted != 0) throw new ApiError(400, "You have already received this present.");
			var item = m.Data.ShopItem != 0 ? ShopItem(m.Data.ShopItem) : null;
			if (item != null) {
				m.Got = Apply(p, item);
			} else {
				Room(p, 1);
				m.Got.Add(AddCard(p, CardData(m.Data.Card).Id));
			}
			m.Accepted = m.Opened = 1;
			return new { shop_item_id = m.Data.ShopItem, shop_item_name = item?.Name ?? "", cards = GotJson(m.Got) };
		}

		object Update(Query q)
		{
			int version = q.I("version");
			return new { url_scheme = D.UrlScheme, version = D.Version, update_flag = version < D.Version ? 1 : 0 };
		}

		object TitleMusic(Query q)
		{
			Player p = Known(q);
			return new { music_id = p != null && p.LastMusic != 0 ? p.LastMusic : D.TitleMusic };
		}

		object Regist(Query q)
		{
			var p = Session(q);
			var token = q.S("device_token");
			if (string.IsNullOrEmpty(token)) throw new ApiError(400, "Missing device token.");
			p.Token = token;
			return new { };
		}

		// ---- musics and rankings ----

		object MusicList(Query q) => new {
			musics = D.Musics.Select(m => new {
				music_id = m.Id, title = m.Title, length = m.Length, ruby = m.Ruby, release_time = m.Release,
				last_changed_time_thumb = Version("thumb", m.Id), last_changed_time_original = Version("original", m.Id),
				last_changed_time_background = Version("background", m.Id), last_changed_time_play = Version("play" + _keyText, m.Id),
				last_changed_time_preview = Version("preview" + m.Length, m.Id), last_changed_time_note = Version(string.Join("|", m.Notes.SelectMany(n => D.Charts[n])), m.Id)
			}).ToArray()
		};

		object MusicShow(Query q)
		{
			var m = Music(q.I("music_id"));
			return new { music_id = m.Id, music_title = m.Title, lyricist = m.Lyricist, composer = m.Composer, arranger = m.Arranger, description = m.Description };
		}

		object BuyMusic(Query q)
		{
			var p = Session(q);
			var m = Music(q.I("music_id"));
			if (p.Musics.ContainsKey(m.Id)) throw new ApiError(400, "You already have this music.");
			Pay(p, D.Shop.FirstOrDefault(s => s.Music == m.Id) ?? throw new ApiError(400, "This music is not for sale."));
			p.Musics[m.Id] = new Score();
			return new { };
		}

		// Bonuses are shares of the sent score; the recorded and ranked score is the total.
		object SendResult(Query q)
		{
			var p = Session(q);
			var m = Music(q.I("music_id"));
			Score s;
			if (!p.Musics.TryGetValue(m.Id, out s)) throw new ApiError(400, "You do not have this music.");
			string rank = q.S("clear_rank") ?? "", level = q.S("level") ?? "";
			int speed = q.I("speed"), score = q.I("score");
			if (!D.RankExp.ContainsKey(rank) || !D.Exp.ContainsKey(level) || speed < 1 || score < 0) throw new ApiError(400, "Invalid play result.");
			var my = MyCard(p);
			int speedBonus = (int)(score * (speed - 1) * D.SpeedBonus);
			int levelBonus = (int)(score * Level(D.Levels, p.Exp) * D.LevelBonus);
			int cardBonus = my == null ? 0 : (int)(score * (Coefficient(my) - 1));
			int itemBonus = q.I("used_bonus_plus", 0) != 0 && p.BonusPlus ? (int)(score * D.BonusPlus) : 0;
			int total = score + speedBonus + levelBonus + cardBonus + itemBonus;
			int exp = (int)Math.Round(D.Exp[level] * D.RankExp[rank]);
			p.BonusPlus = false;
			p.Exp += exp;
			Record(s, total);
			p.DrawMusic = rank == "F" ? 0 : m.Id;
			p.LastMusic = m.Id;
			return new {
				score = total, clear_rank = rank, level, stamina = p.Stamina, exp, bonus_score_game_speed = speedBonus,
				bonus_score_user_level = levelBonus, bonus_score_my_card = cardBonus, bonus_score_item = itemBonus
			};
		}

		// One draw after each cleared play, from the song's cards.
		object LotsCard(Query q)
		{
			var p = Session(q);
			var m = Music(q.I("music_id"));
			if (p.DrawMusic != m.Id) throw new ApiError(400, "Clear this music to draw a card.");
			Room(p, 1);
			p.DrawMusic = 0;
			var pool = D.Cards.Where(c => c.Music == m.Id).ToList();
			var card = AddCard(p, Lot(pool.Count > 0 ? pool : D.Cards.ToList()).Id);
			return new { card_id = card.Id, user_card_id = card.Ucid };
		}

		// max_score anchors the list at the first row at or below it; offset (may be negative) counts from there.
		object RankingList(Query q)
		{
			var m = Music(q.I("music_id"));
			int period = Array.IndexOf(Periods, q.S("period"));
			if (period < 0) throw new ApiError(400, "Invalid period.");
			int offset = q.I("offset", 0), limit = q.I("limit", 10), min = q.I("min_score", -1), max = q.I("max_score", -1);
			var rows = _players.Where(x => x.Musics.ContainsKey(m.Id))
				.Select(x => (p: x, score: High(x.Musics[m.Id], period)))
				.Where(r => r.score > 0 && r.score >= min)
				.OrderByDescending(r => r.score).ThenBy(r => r.p.Nickname, StringComparer.Ordinal).ToList();
			int from = max < 0 ? 0 : rows.FindIndex(r => r.score <= max);
			if (from < 0) from = rows.Count;
			return new {
				rankings = rows.Skip(Math.Max(0, from + offset)).Take(Math.Max(0, limit)).Select(r => {
					var my = MyCard(r.p);
					return new {
						music_id = m.Id, nickname = r.p.Nickname, user_level = Level(D.Levels, r.p.Exp), my_card_id = my?.Id ?? 0,
						rank = 1 + rows.Count(x => x.score > r.score), high_score = r.score, card_level = my?.Level ?? 0
					};
				}).ToArray()
			};
		}

		// ---- cards ----

		object CardList(Query q)
		{
			Player p = Known(q);
			return new {
				cards = D.Cards.Select(c => new {
					card_id = c.Id, music_id = c.Music, card_rank = c.Rank, character_name = c.Character,
					got_flag = p != null && p.Got.Contains(c.Id) ? 1 : 0, last_changed_time_thumb = Version("cthumb", c.Id),
					last_changed_time_mid = Version("cmid", c.Id), last_changed_time_original = Version("coriginal", c.Id),
					last_changed_time_background = Version("cbackground", c.Id)
				}).ToArray()
			};
		}

		object CardShow(Query q)
		{
			var c = CardData(q.I("card_id"));
			return new { card_id = c.Id, card_name = c.Name, music_id = c.Music, card_rank = c.Rank, character_name = c.Character, description = c.Description };
		}

		object SetOwn(Query q)
		{
			var p = Session(q);
			p.MyCard = Owned(p, q.I("user_card_id")).Ucid;
			return new { };
		}

		// Each material gives evolve_point[rank] x its level; the same card as the base doubles it (great success).
		object Evolute(Query q)
		{
			var p = Session(q);
			var b = Owned(p, q.I("base_card_id"));
			var ids = q.Ints("children_card_id[]");
			if (ids.Length == 0) throw new ApiError(400, "Choose material cards.");
			if (ids.Distinct().Count() != ids.Length) throw new ApiError(400, "A material card is chosen twice.");
			var children = ids.Select(id => {
				if (id == b.Ucid) throw new ApiError(400, "The base card cannot be a material.");
				if (id == p.MyCard) throw new ApiError(400, "Your My Card cannot be a material.");
				return Owned(p, id);
			}).ToList();
			bool great = children.Any(c => c.Id == b.Id);
			int gain = children.Sum(c => D.EvolvePoint[CardData(c.Id).Rank] * c.Level) * (great ? 2 : 1);
			p.Cards.RemoveAll(children.Contains);
			b.Point = Math.Min(b.Point + gain, D.CardLevels[D.CardLevels.Length - 1]);
			b.Level = Level(D.CardLevels, b.Point);
			b.Evolved = 1;
			return new {
				base_card_id = b.Ucid, children_card_id = ids, card_point = b.Point, card_level = b.Level, is_daiseikou = great ? 1 : 0,
				current_level_sum_point = D.CardLevels[b.Level - 1], next_level_sum_point = D.CardLevels[b.Level], bonus_coefficient = Coefficient(b)
			};
		}

		object UseItems(Query q)
		{
			var p = Session(q);
			var ids = q.Ints("play_items_id[]");
			if (ids.Length == 0) throw new ApiError(400, "Choose an item.");
			if (ids.GroupBy(i => i).Any(g => Count(p, g.Key) < g.Count())) throw new ApiError(400, "You do not have enough items.");
			foreach (var id in ids) {
				p.Items[id]--;
				if (id == 1) SetStamina(p, MaxStamina);
				if (id == 3) p.BonusPlus = true;
			}
			return new { };
		}

		// ---- messages ----

		object MessageList(Query q) => new {
			messages = Session(q).Messages.Select(m => new {
				message_id = m.Data.Id, message_body = m.Data.Body, message_title = m.Data.Title, published_time = m.Time,
				opened_flag = m.Opened, accepted_flag = m.Accepted
			}).ToArray()
		};

		object MessageShow(Query q)
		{
			var p = Session(q);
			int id = q.I("message_id");
			var m = p.Messages.FirstOrDefault(x => x.Data.Id == id) ?? throw new ApiError(404, "No such message.");
			m.Opened = 1;
			return new {
				message_id = id, message_body = m.Data.Body, message_title = m.Data.Title,
				present_id = m.Data.Card != 0 || m.Data.ShopItem != 0 ? id : 0, present_name = m.Data.Present ?? "",
				accepted_flag = m.Accepted, shop_item_id = m.Data.ShopItem, cards = GotJson(m.Got)
			};
		}

		// ---- coins and shop ----

		object CoinList(Query q) => new {
			coins = D.Coins.Select(c => new { coin_id = c.Id, coin_name = c.Name, payment_price = c.Price, product_id = c.Product }).ToArray()
		};

		// shop_item_id names a coin pack (credits its coins) or a shop item (marks it paid once).
		object BuyCoin(Query q)
		{
			var p = Session(q);
			int id = q.I("shop_item_id");
			var coin = D.Coins.FirstOrDefault(c => c.Id == id);
			var item = coin == null ? ShopItem(id) : null;
			if ((coin?.Price ?? item.Price) > 0 && string.IsNullOrEmpty(q.S("receipt"))) throw new ApiError(400, "A receipt is needed for a paid item.");
			if (coin != null) p.Coin += coin.Amount;
			else if (item.Price > 0) p.Paid[id] = p.Paid.GetValueOrDefault(id) + 1;
			return new { };
		}

		object ShopJson(ShopData s) => new {
			shop_id = s.Shop, shop_item_id = s.Id, shop_item_name = s.Name, play_item_id = s.Item, music_id = s.Music,
			product_id = s.Product ?? "", payment_price = s.Price, card_box_number = s.Box,
			last_changed_time_thumb = Version("sthumb", s.Id), last_changed_time_description = Version("sdescription", s.Id)
		};

		object ShopList(Query q)
		{
			var ids = q.Ints("shops_id[]");
			var items = D.Shop.Where(s => ids.Length == 0 || ids.Contains(s.Shop)).ToList();
			return new {
				items = items.Select(ShopJson).ToArray(),
				shops_id = (ids.Length > 0 ? ids : items.Select(s => s.Shop)).Distinct().OrderBy(i => i).ToArray()
			};
		}

		object ShopShow(Query q)
		{
			var s = ShopItem(q.I("shop_item_id"));
			return new { shop_item_id = s.Id, shop_item_name = s.Name, needed_coin = s.Coin };
		}

		object BuyShopItem(Query q)
		{
			var p = Session(q);
			var item = ShopItem(q.I("shop_item_id"));
			if (item.Music != 0) throw new ApiError(400, "Music is bought with musics/buy.");
			Room(p, item.Cards);
			Pay(p, item);
			return new { cards = GotJson(Apply(p, item)) };
		}
	}
}
