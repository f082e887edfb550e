using System;
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;

public class UserInfo : BeatAPIResponse
{
#pragma warning disable 0169
#pragma warning disable 0649
	public string nickname;
	public string password;
	public string invitation_id;
	
	/// <summary>
	/// Total experience. RatioToNextLevel places it between current_level_sum_exp and
	/// next_level_sum_exp.
	/// </summary>
	public int sum_exp;
	public int coin;
	public int stamina;
	/// <summary>
	/// Card box capacity, which IsCardBoxFull compares with CardCount.
	/// </summary>
	public int sum_card_box;
	/// <summary>
	/// Holds a user_card_id (one owned copy), not a master card_id. GetMyCard resolves it by
	/// scanning cards.
	/// </summary>
	public int my_user_card_id;
	public int my_page_music_id;
	
	public int level;
	public int current_level_sum_exp;
	public int next_level_sum_exp;
	
	/// <summary>
	/// Unix seconds. It is copied into StaminaManager on every parse and rewritten by
	/// UpdateStamina.
	/// </summary>
	public uint next_stamina_recovery_time;
	/// <summary>
	/// Server time in Unix seconds. Create(WWW) uses it to detect a day change and then stores it
	/// in BeatPrefs.
	/// </summary>
	public uint current_time;
	
	public MyCard[] cards;
	public MyMusic[] musics;
	public MyPlayItem[] play_items;
#pragma warning restore	0169
#pragma warning restore 0649
	// -------- ここから内部専用フィールド --------
	public bool IsNewDay { get; private set; }
	
	// カードの高速検索用ディクショナリ
	SortedList<int, MyCard> cardDictionary = new SortedList<int, MyCard>();

	/// <summary>
	/// Instance entry point for the base type. It delegates to the static Create so that caching
	/// and day tracking run the same way on every path.
	/// </summary>
	public override BeatAPIResponse CreateNew(WWW www)
	{
		return Create(www);
	}
	
	/// <summary>
	/// The id is ignored because the cache holds a single UserInfo.
	/// </summary>
	public override BeatAPIResponse CreateFromCache (string id)
	{
		return BeatCache.GetUserInfo ();
	}
	
	/// <summary>
	/// Order matters: the text is parsed, then ReadResponseResult sets Success and Cachable, and
	/// only then is the raw text cached and the day check run. The stored time is read before it is
	/// overwritten, so IsNewDay compares this reply with the previous successful fetch. A failed
	/// reply leaves the stored time alone.
	/// </summary>
	public static UserInfo Create(WWW www)
	{
		UserInfo info = Create(www.text);
		info.ReadResponseResult(www);
		if (info.Cachable) {
			BeatCache.SetUserInfo (www.text);
		}
		if (info.Success) {
			var utc = SADateTimeUtil.FromUnixTime(BeatPrefs.GetUserInfoGottenTime());
			var now = SADateTimeUtil.FromUnixTime(info.current_time);
			// Only calendar dates are compared. For example, a previous fetch at 23:50 and
			// current_time at 00:10 on the next date sets IsNewDay, while two fetches twelve hours
			// apart on the same date do not.
			if(utc.Date != now.Date) {
				info.IsNewDay = true;
			}
			BeatPrefs.SetUserInfoGottenTime(info.current_time);
		}
		return info;
	}
	
	/// <summary>
	/// Every call replaces StaminaManager.Instance.Stamina with a new Stamina built from this text,
	/// then rebuilds cardDictionary keyed by master card_id.
	/// </summary>
	public static UserInfo Create(string jsonText)
	{
		UserInfo info = JsonMapper.ToObject<UserInfo>(jsonText);
		
		// スタミナ交換はシングルトンに
		StaminaManager.Instance.Stamina = new Stamina (info.stamina, info.next_stamina_recovery_time);
		
		// カードを高速検索用ディクショナリに登録
		info.cardDictionary.Clear();
		// A reply without cards leaves the dictionary empty, so GetCardByCardId returns null and
		// HasCard returns false for every id.
		if(info.cards != null) {
			MyCard tmp;
			foreach(var card in info.cards) {
				// The first card for each card_id wins. For example, if two copies of card 7 are
				// owned, both stay in cards, but GetCardByCardId(7) returns whichever copy appears
				// first.
				if(!info.cardDictionary.TryGetValue(card.card_id, out tmp)) {
					info.cardDictionary.Add(card.card_id, card);
				}
			}
		}
		
		return info;
	}
	
	/// <summary>
	/// Returns owned cards sorted by level, highest first. A name of "all" in any letter case skips
	/// the filter, and a null cards array gives null rather than an empty sequence. Otherwise
	/// character_name must equal name exactly, case-sensitively.
	/// </summary>
	public IEnumerable<MyCard> SelectCardByMemberNameOrderByLevel(CardList cardList, string name)
	{
		// 名前が"all"(大文字小文字問わず)の場合はすべてを返す
		if (name.ToUpper () == "ALL") {
			// The LINQ sort runs when the result is enumerated, not at this point.
			return cards == null ? null : cards.OrderByDescending (n => n.level);
		}
		
		if (cards == null) {
			return null;
		}
		
		List<MyCard> list = new List<MyCard> ();
		foreach (var card in cards) {
			// The per-user MyCard has no character name, so the master data for its card_id
			// supplies it.
			var memberInfo = cardList.Get(card.card_id);
			if (memberInfo.character_name == name) {
				list.Add (card);
			}
		}
		return list.OrderByDescending (n => n.level);
	}
	
	/// <summary>
	/// スタミナを更新します
	/// </summary>
	/// <param name='newStamina'>
	/// スタミナ情報が入ったStaminaクラス
	/// </param>
	public void UpdateStamina(Stamina newStamina)
	{
		// Only the count and the recovery time are copied; used_bonus_plus and minashi on
		// newStamina are not kept.
		stamina = newStamina.stamina;
		next_stamina_recovery_time = newStamina.next_stamina_recovery_time;
	}

	/// <summary>
	/// Linear scan by the per-copy user_card_id, unlike GetCardByCardId, which uses the dictionary
	/// keyed by master card_id. It returns the first match, or null.
	/// </summary>
	public MyCard GetCardByUserCardId(int userCardId)
	{
		if(cards != null) {
			foreach(var card in cards) {
				if(card.user_card_id == userCardId)
					return card;
			}
		}
		return null;
	}

	/// <summary>
	/// カードIDからカード情報を取得します。
	/// 検索には内部のディクショナリを使用します。
	/// </summary>
	/// <returns>
	/// 該当するカード情報。見つからない場合はnull
	/// </returns>
	/// <param name='cardId'>
	/// カードID
	/// </param>
	public MyCard GetCardByCardId(int cardId)
	{
		// TryGetValue leaves card null on a miss, so an unknown id returns null.
		MyCard card = null;
		cardDictionary.TryGetValue(cardId, out card);
		return card;
	}
	
	/// <summary>
	/// Returns null when my_user_card_id matches none of the owned cards, for example when it is 0
	/// or the copy is gone.
	/// </summary>
	public MyCard GetMyCard()
	{
		return GetCardByUserCardId(my_user_card_id);
	}
	
	public bool HasMyCard()
	{
		return GetMyCard() != null;
	}
	
	/// <summary>
	/// Gives the master card_id of the my card, or 0 when there is none.
	/// </summary>
	public int GetMyCardId()
	{
		var card = GetMyCard();
		return (card == null) ? 0 : card.card_id;
	}

	/// <summary>
	/// マイカードが現在設定されているかどうかを取得します。
	/// </summary>
	/// <returns>
	/// マイカードの場合はtrue、違う場合はfalse
	/// </returns>
	/// <param name='userCardId'>
	/// ユーザが所持しているカードのID
	/// </param>
	public bool IsMyCard(int userCardId)
	{
		return my_user_card_id == userCardId;
	}
	
	/// <summary>
	/// True once the card count reaches capacity. With cards null the count is 0, so a sum_card_box
	/// of 0 still reads as full.
	/// </summary>
	public bool IsCardBoxFull
	{
		get
		{
			return CardCount >= sum_card_box;
		}
	}

	/// <summary>
	/// Returns play_item_number of the first entry whose id matches, or 0 when none matches or
	/// play_items is null.
	/// </summary>
	public int CountPlayItem(int playItemId)
	{
		if(play_items != null) {
			foreach (var item in play_items) {
				if(item.play_item_id == playItemId) {
					return item.play_item_number;
				}
			}
		}
		return 0;
	}
	
	/// <summary>
	/// The enum's int value is used as the play_item_id, so PlayItem.Type.BonusPlus looks up id 3.
	/// </summary>
	public int CountPlayItem(PlayItem.Type type)
	{
		return CountPlayItem((int)type);
	}

	public int CardCount
	{
		get
		{
			if(cards != null) {
				return cards.Length;
			}
			return 0;
		}
	}
	
	/// <summary>
	/// Uses the same formula as MyCard and EvolveCardResult, applied to experience instead of card
	/// points.
	/// </summary>
	public float RatioToNextLevel()
	{
		return CalcRatioToNextLevel(sum_exp, next_level_sum_exp, current_level_sum_exp);
	}
	
	/// <summary>
	/// floatでの1から0までの比を取得
	/// </summary>
	/// <returns>
	/// 比を[1, 0]で
	/// </returns>
	public static float CalcRatioToNextLevel(float point, float nextLevelSumPoint, float currentLevelSumPoint)
	{
		// Gives the share of the current level already earned: 1 - remaining / span. For example,
		// point 150, current 100 and next 200 gives 1 - 50/100 = 0.5. At the current bound the
		// result is 0 and at the next bound it is 1. This is float division, so equal bounds give
		// NaN or infinity instead of throwing.
		return 1.0f - ((nextLevelSumPoint - point) / (nextLevelSumPoint - currentLevelSumPoint));
	}

	/// <summary>
	/// Linear scan that returns the first entry with the id, or null when musics is null or there
	/// is no match.
	/// </summary>
	public MyMusic GetMusic(int musicId)
	{
		if(musics != null) {
			foreach (var music in musics) {
				if(music.music_id == musicId) {
					return music;
				}
			}
		}
		return null;
	}
	
	public bool HasMusic(int musicId)
	{
		return GetMusic(musicId) != null;
	}
	
	/// <summary>
	/// Looks up the card_id dictionary, so it answers whether any copy of a master card is owned.
	/// </summary>
	public bool HasCard(int cardId)
	{
		MyCard c;
		return this.cardDictionary.TryGetValue(cardId, out c);
	}

	/// <summary>
	/// 指定された曲のハイスコアを取得します。
	/// </summary>
	/// <returns>
	/// スコア。ハイスコアがない場合は0
	/// </returns>
	/// <param name='musicId'>
	/// 曲ID
	/// </param>
	public int GetHighScore(int musicId, Ranking.Period period)
	{
		var music = GetMusic(musicId);
		if(music != null) {
			// Period.None and any unlisted value fall through to the all-time high_score.
			switch(period) {
			case Ranking.Period.Daily:
				return music.high_score_day;
			case Ranking.Period.Weekly:
				return music.high_score_week;
			case Ranking.Period.Monthly:
				return music.high_score_month;
			default:
				return music.high_score;
			}
		}
		// Music that was never played returns 0, which Ranking.Merge treats as having no score.
		return 0;
	}
	
	public float PlayerBonusCoefficient()
	{
		// Linear in level: level 50 gives 0.05.
		return level * 0.001f;
	}
	
	/// <summary>
	/// Starts from lv 1 and a multiplier of 1.0, so having no my card yields 0. Ranks R, SR and SSR
	/// scale the per-level step. For example, an SR card at level 21 gives (21 - 1) * 0.0015 * 1.25
	/// = 0.0375.
	/// </summary>
	public float MyCardBonusCoefficient()
	{
		float coeff = 1.0f;
		int lv = 1;
		var myCard = GetMyCard();
		if (myCard != null) {
			lv = myCard.level;
			// The card master comes from the cache. If it is missing, or has no entry for the
			// card, the card level still counts with a multiplier of 1.0.
			var cardList = BeatCache.GetCardList ();
			if (cardList != null) {
				var cardInfo = cardList.Get (myCard.card_id);
				if (cardInfo != null) {
					if (cardInfo.card_rank == "R") {
						coeff = 1.08f;
					}
					else if (cardInfo.card_rank == "SR") {
						coeff = 1.25f;
					}
					else if (cardInfo.card_rank == "SSR") {
						coeff = 1.50f;
					}
				}
			}
		}
		return (lv - 1.0f) * 0.0015f * coeff;
	}

	/// <summary>
	/// One owned card copy. Several copies can share a card_id but differ in user_card_id.
	/// </summary>
	public class MyCard
	{
		public int user_card_id;
		public int card_id;
		public int level;
		public int point;
		public int current_level_sum_point;
		public int next_level_sum_point;
		public int evolved_flag;
		public double bonus_coefficient;

		public float RatioToNextLevel()
		{
			return UserInfo.CalcRatioToNextLevel(point, next_level_sum_point, current_level_sum_point);
		}
		
		public int BonusPercentage()
		{
			// Turns a multiplier into a percentage above 1: 1.25 gives 25 and 0.95 gives -5.
			return Mathf.RoundToInt((float)((bonus_coefficient - 1.0)*100) );
		}
	}
	
	/// <summary>
	/// The user's scores for one music. GetHighScore picks one field according to Ranking.Period.
	/// </summary>
	public class MyMusic
	{
		public int music_id;
		public int high_score;
		public int high_score_day;
		public int high_score_week;
		public int high_score_month;
	}
	
	public class MyPlayItem
	{
		public int play_item_id;
		public int play_item_number;
	}
}

/// <summary>
/// After parsing and ReadResponseResult, the user_card_id of each received card is passed to
/// NewCardManager, but only when Success is set.
/// </summary>
public class GetPresentResult : CardGettable
{
	public int shop_item_id;
	public string shop_item_name;
	public GotCardInfo[] cards;
	
	public override BeatAPIResponse CreateNew(WWW www)
	{
		return Create(www);
	}
	
	public static GetPresentResult Create(WWW www)
	{
		GetPresentResult present = JsonMapper.ToObject<GetPresentResult>(www.text);
		present.ReadResponseResult(www);
		present.RegisterCards(present.cards);
		return present;
	}
}

/// <summary>
/// Saves the returned session id to prefs only when the reply is Cachable; otherwise nothing is
/// stored.
/// </summary>
public class RestoreResult : BeatAPIResponse
{
	public string sid;

	public override BeatAPIResponse CreateNew(WWW www)
	{
		return Create(www);
	}
	
	public static RestoreResult Create(WWW www)
	{
		RestoreResult result = JsonMapper.ToObject<RestoreResult>(www.text);
		result.ReadResponseResult(www);
		if (result.Cachable) {
			BeatPrefs.SetSessionId(result.sid);
		}
		return result;
	}
}

public class InvitationResult : BeatAPIResponse
{
	public override BeatAPIResponse CreateNew(WWW www)
	{
		return Create(www);
	}
	
	public static InvitationResult Create(WWW www)
	{
		InvitationResult result = JsonMapper.ToObject<InvitationResult>(www.text);
		result.ReadResponseResult(www);
		return result;
	}
}

/// <summary>
/// Stores the stamina count and the next recovery time in Unix seconds. The same type serves as an
/// API reply and as the copy held by StaminaManager.
/// </summary>
public class Stamina : BeatAPIResponse
{
	/// <summary>
	/// Upper bound checked by RecoverOne and IsFull.
	/// </summary>
	public const int MaxValue = 5;
	/// <summary>
	/// Minutes added to the current time by RecoverOne to set the next recovery time.
	/// </summary>
	public const int RecoveryMinutes = 12;
	public int stamina;
	public uint next_stamina_recovery_time;
	public int used_bonus_plus;
	public bool minashi; // スタミナロビーを再表示するとスタミナ補給時間が反映されるため、<br>一時的に強制的に回復させるためのフラグ

	public Stamina()
	{
	}
	
	/// <summary>
	/// Leaves used_bonus_plus at 0 and minashi false.
	/// </summary>
	public Stamina(int stamina_, uint nextStaminaRecoveryTime)
	{
		stamina = stamina_;
		next_stamina_recovery_time = nextStaminaRecoveryTime;
	}

	public override BeatAPIResponse CreateNew(WWW www)
	{
		return Create(www);
	}
	
	/// <summary>
	/// On success, the new values go into the cached UserInfo, which is written back to the cache.
	/// StaminaManager then receives a new object instead of this reply, so its minashi starts
	/// false.
	/// </summary>
	public static Stamina Create(WWW www)
	{
		var result = Create(www.text);
		result.ReadResponseResult(www);
		if (result.Success) {
			UserInfo info = BeatCache.GetUserInfo();
			if(info != null) {
				info.UpdateStamina(result);
				// The cache takes JSON text, so the updated UserInfo is serialised before it is
				// stored.
				BeatCache.SetUserInfo(info.ToJsonString());
			}
			
			// スタミナ回復バグ(#1968)
			StaminaManager.Instance.Stamina = new Stamina (result.stamina, result.next_stamina_recovery_time);
		}
		return result;
	}
	
	/// <summary>
	/// Skips ReadResponseResult as well as the cache and singleton updates that Create(WWW)
	/// performs.
	/// </summary>
	public static Stamina Create(string jsonText)
	{
		return JsonMapper.ToObject<Stamina>(jsonText);
	}

	/// <summary>
	/// Adds at most one stamina per object: the minashi guard blocks repeat calls, and a count at
	/// MaxValue or above blocks it too. For example, stamina 3 becomes 4 with recovery 12 minutes
	/// from now, and both values go into the cached UserInfo. The copy placed in StaminaManager
	/// also has minashi set, so a second call on either object does nothing.
	/// </summary>
	public void RecoverOne()
	{
		if (!this.minashi && this.stamina < MaxValue) {
			Debug.Log("recover stamina tempolary");
			this.stamina++;
			this.next_stamina_recovery_time = (uint)SADateTimeUtil.ToUnixTime(DateTime.Now.AddMinutes(RecoveryMinutes));
			// これ以上回復させない
			this.minashi = true;
			UserInfo info = BeatCache.GetUserInfo();
			if(info != null) {
				info.UpdateStamina(this);
				BeatCache.SetUserInfo(info.ToJsonString());
			}
			Stamina stamina_ = new Stamina(stamina, next_stamina_recovery_time);
			stamina_.minashi = true;
			StaminaManager.Instance.Stamina = stamina_;
		}
	}

	public bool IsFull
	{
		get
		{
			return stamina == MaxValue;
		}
	}
	
	public bool IsEmpty
	{
		get
		{
			return stamina == 0;
		}
	}
	
	/// <summary>
	/// A value of 0 means no recovery is pending and maps to DateTime.MinValue instead of being
	/// converted.
	/// </summary>
	public DateTime NextStaminaRecoveryTime
	{
		get
		{
			if(next_stamina_recovery_time == 0) {
				return DateTime.MinValue;
			}
			return SADateTimeUtil.FromUnixTime(next_stamina_recovery_time);
		}
	}
	
	/// <summary>
	/// Zero when no recovery is pending or the recovery time has passed, so the result is never
	/// negative.
	/// </summary>
	public TimeSpan StaminaRecoveryRemainTime
	{
		get
		{
			if (next_stamina_recovery_time == 0) {
				return TimeSpan.Zero;
			}
						
			TimeSpan span = NextStaminaRecoveryTime - System.DateTime.UtcNow;
			return (span > TimeSpan.Zero) ? span : TimeSpan.Zero;
		}
	}

	public string StaminaRecoveryRemainTimeByString
	{
		get
		{
			TimeSpan remainTime = StaminaRecoveryRemainTime;
			// Formats as mm:ss, with minutes taken from TotalMinutes. A span of 75m30s therefore
			// shows as "75:30" instead of wrapping at the hour.
			return string.Format("{0:00}:{1:00}", Mathf.FloorToInt((float)remainTime.TotalMinutes), Mathf.FloorToInt(remainTime.Seconds));
		}
	}
}

/// <summary>
/// Plain parse of a play result with no cache or singleton side effects.
/// </summary>
public class PlayResult : BeatAPIResponse
{
	public int score;
	public string clear_rank;
	public string level;
	public int stamina;
	public int exp;
	public int bonus_score_game_speed;
	public int bonus_score_user_level;
	public int bonus_score_my_card;
	public int bonus_score_item;
	
	public override BeatAPIResponse CreateNew(WWW www)
	{
		return Create(www);
	}
	
	public static PlayResult Create(WWW www)
	{
		PlayResult result = JsonMapper.ToObject<PlayResult>(www.text);
		result.ReadResponseResult(www);
		return result;
	}
}

/// <summary>
/// Base for replies that grant cards. Its helpers report new user_card_ids to NewCardManager but
/// check Success, so subclasses must call them after ReadResponseResult.
/// </summary>
public abstract class CardGettable : BeatAPIResponse
{
	protected CardGettable ()
	{
	}
	
	protected void RegisterCard(int userCardId)
	{
		// A userCardId of 0 is treated as no card and is not registered.
		if(Success && userCardId != 0) {
			NewCardManager.Instance.Add(userCardId);
		}
	}
	
	protected void RegisterCards(GotCardInfo[] gotCards)
	{
		// A null array registers nothing, and each element goes through the same zero check.
		if(Success && gotCards != null) {
			foreach(var card in gotCards) {
				RegisterCard(card.user_card_id);
			}
		}
	}
}

/// <summary>
/// The single returned user_card_id is registered after the result has been read.
/// </summary>
public class LotsCardResult : CardGettable
{
	public int card_id;
	public int user_card_id;
	
	public override BeatAPIResponse CreateNew(WWW www)
	{
		return Create(www);
	}
	
	public static LotsCardResult Create(WWW www)
	{
		LotsCardResult result = JsonMapper.ToObject<LotsCardResult>(www.text);
		result.ReadResponseResult(www);
		result.RegisterCard(result.user_card_id);
		return result;
	}
}

public class BuyMusicResult : BeatAPIResponse
{
	private string sid;
	private string receipt;
	
	public override BeatAPIResponse CreateNew(WWW www)
	{
		return Create(www);
	}
	
	/// <summary>
	/// Plain parse with no side effects.
	/// </summary>
	public static BuyMusicResult Create(WWW www)
	{
		BuyMusicResult result = JsonMapper.ToObject<BuyMusicResult>(www.text);
		result.ReadResponseResult(www);
		return result;
	}	
}

public class BuyCoinResult : BeatAPIResponse
{
	public override BeatAPIResponse CreateNew(WWW www)
	{
		return Create(www);
	}
	
	public static BuyCoinResult Create(WWW www)
	{
		BuyCoinResult result = JsonMapper.ToObject<BuyCoinResult>(www.text);
		result.ReadResponseResult(www);
		return result;
	}
}

/// <summary>
/// Level data for the evolved base card. RatioToNextLevel and BonusPercentage apply MyCard's
/// formulas to card_point and the level bounds of this reply.
/// </summary>
public class EvolveCardResult : BeatAPIResponse
{
	public int base_card_id;
	public int[] children_card_id;
	public int card_point;
	public int card_level;
	public int is_daiseikou;
	public int current_level_sum_point;
	public int next_level_sum_point;
	public double bonus_coefficient;

	public override BeatAPIResponse CreateNew(WWW www)
	{
		return Create(www);
	}
	
	public static EvolveCardResult Create(WWW www)
	{
		EvolveCardResult result = JsonMapper.ToObject<EvolveCardResult>(www.text);
		result.ReadResponseResult(www);
		return result;
	}
	public float RatioToNextLevel()
	{
		return UserInfo.CalcRatioToNextLevel(card_point, next_level_sum_point, current_level_sum_point);
	}
	
	public int BonusPercentage()
	{
		return Mathf.RoundToInt((float)((bonus_coefficient - 1.0)*100) );
	}
}

/// <summary>
/// Plain parse. my_user_card_id in the cached UserInfo is not changed here.
/// </summary>
public class SetMyCardResult : BeatAPIResponse
{
	public override BeatAPIResponse CreateNew(WWW www)
	{
		return Create(www);
	}
	
	public static SetMyCardResult Create(WWW www)
	{
		SetMyCardResult result = JsonMapper.ToObject<SetMyCardResult>(www.text);
		result.ReadResponseResult(www);
		return result;
	}
}

/// <summary>
/// One card granted by a reply: the master card_id plus the user_card_id of the new copy.
/// </summary>
public class GotCardInfo : BeatModel
{
	public int user_card_id;
	public int card_id;
	
	public GotCardInfo ()
	{
	}
	
	/// <summary>
	/// Arguments come in card id, user card id order, the reverse of the field declarations.
	/// </summary>
	public GotCardInfo (int cardId, int userCardId)
	{
		this.user_card_id = userCardId;
		this.card_id = cardId;
	}
}

/// <summary>
/// Cards granted by a purchase are registered as new only when Success is set.
/// </summary>
public class BuyShopItemResult : CardGettable
{
	public GotCardInfo[] cards;
	
	public override BeatAPIResponse CreateNew(WWW www)
	{
		return Create(www);
	}
	
	public static BuyShopItemResult Create(WWW www)
	{
		BuyShopItemResult result = JsonMapper.ToObject<BuyShopItemResult>(www.text);
		result.ReadResponseResult(www);
		result.RegisterCards(result.cards);
		return result;
	}
}

/// <summary>
/// Plain parse. Play item counts in the cached UserInfo are not adjusted here.
/// </summary>
public class UsePlayItemResult : BeatAPIResponse
{
	public override BeatAPIResponse CreateNew(WWW www)
	{
		return Create(www);
	}
	
	public static UsePlayItemResult Create(WWW www)
	{
		UsePlayItemResult result = JsonMapper.ToObject<UsePlayItemResult>(www.text);
		result.ReadResponseResult(www);
		return result;
	}
}

public class MessageList : BeatAPIResponse
{
	public MessageInfo[] messages;

	public MessageList(MessageInfo[] messages_)
	{
		this.messages = messages_;
	}
	
	public MessageList()
	{
	}

	public override BeatAPIResponse CreateNew(WWW www)
	{
		return Create(www);
	}
	
	public override BeatAPIResponse CreateFromCache (string id)
	{
		return BeatCache.GetMessageList ();
	}
	
	public bool HasNewMessage
	{
		get
		{
			// A null messages array counts as no new message.
			if(messages != null) {
				foreach(var message in messages) {
					if(message.opened_flag == MessageInfo.NotOpened) {
						return true;
					}
				}
			}
			return false;
		}
	}
	
	/// <summary>
	/// Linear scan that returns the first message with the id, or null.
	/// </summary>
	public MessageInfo GetMessage(int messageId)
	{
		if(messages != null) {
			foreach(var message in messages) {
				if(message.message_id == messageId) {
					return message;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// The raw reply text, not a re-serialised object, is what gets cached when Cachable.
	/// </summary>
	public static MessageList Create(WWW www)
	{
		var result = Create(www.text);
		result.ReadResponseResult(www);
		if(result.Cachable) {
			BeatCache.SetMessageList(www.text);
		}
		return result;
	}
	
	/// <summary>
	/// Accepts two JSON shapes. A bare array of messages is tried first, and if that mapping throws
	/// MissingMethodException, the text is parsed again as an object with a messages field. Any
	/// other exception propagates.
	/// </summary>
	public static MessageList Create(string jsonText)
	{
		MessageList result = null;
		try {
			var internalMessages = JsonMapper.ToObject<MessageInfo[]>(jsonText);
			result = new MessageList(internalMessages);
		}
		catch(MissingMethodException) {
			result = JsonMapper.ToObject<MessageList>(jsonText);
		}
		
		return result;
	}

	public class MessageInfo
	{
		/// <summary>
		/// Values for accepted_flag.
		/// </summary>
		public const int NotAccepted = 0;
		public const int Accepted = 1;
		
		/// <summary>
		/// Values for opened_flag. HasNewMessage tests messages against NotOpened.
		/// </summary>
		public const int NotOpened = 0;
		public const int Opened = 1;
		
		public int message_id;
		public string message_body;
		public string message_title;
		public DateTime published_time;
		public int opened_flag;
		public int accepted_flag;
	}
}

public class MessageDetail : BeatAPIResponse
{
	public int message_id;
	public string message_body;
	public string message_title;
	public int present_id;
	public string present_name;
	public int accepted_flag;
	public int shop_item_id;
	public GotCardInfo[] cards;
	
	public override BeatAPIResponse CreateNew(WWW www)
	{
		return Create(www);
	}
	
	public static MessageDetail Create(WWW www)
	{
		MessageDetail detail = JsonMapper.ToObject<MessageDetail>(www.text);
		detail.ReadResponseResult(www);
		return detail;
	}

	public static MessageDetail Create(string jsonText)
	{
		return JsonMapper.ToObject<MessageDetail>(jsonText);
	}
}

public class MusicList : BeatAPIResponse
{
	/// <summary>
	/// Sort orders offered for the music list. The Sort methods below take bool flags rather than
	/// this enum.
	/// </summary>
	public enum SortType
	{
		UserScore,
		Alphabetic,
		ReleaseTime,
	}
	public MusicInfo[] musics;

	public MusicList(MusicInfo[] musics_)
	{
		this.musics = musics_;
	}
	
	public MusicList()
	{
	}

	public override BeatAPIResponse CreateNew(WWW www)
	{
		return Create(www);
	}
	
	public override BeatAPIResponse CreateFromCache (string id)
	{
		return BeatCache.GetMusicList ();
	}
	
	public static MusicList Create(WWW www)
	{
		var result = Create(www.text);
		result.ReadResponseResult(www);
		if(result.Cachable) {
			BeatCache.SetMusicList(www.text);
		}
		return result;
		
	}
	
	/// <summary>
	/// Uses the same two-shape parsing as MessageList.Create(string).
	/// </summary>
	public static MusicList Create(string jsonText)
	{
		MusicList result = null;
		try {
			var internalMusics = JsonMapper.ToObject<MusicInfo[]>(jsonText);
			result = new MusicList(internalMusics);
		}
		catch(MissingMethodException) {
			result = JsonMapper.ToObject<MusicList>(jsonText);
		}
		
		return result;
	}
	
	public string GetMusicTitle(int musicId)
	{
		var music = Get(musicId);
		// An unknown id gives an empty string instead of null.
		return music == null? string.Empty : music.title;
	}
	
	public MusicInfo Get(int musicId)
	{
		if(musics != null) {
			foreach(var music in musics) {
				if(music.music_id == musicId) {
					return music;
				}
			}
		}
		return null;
	}
	
	/// <summary>
	/// Replaces musics with a sorted copy and returns it, so the new order stays on this instance.
	/// OrderBy is stable, so entries with equal ruby keep their previous order.
	/// </summary>
	public MusicInfo[] SortByRuby(bool descend = false)
	{
		if(descend) {
			musics = musics.OrderByDescending(n => n.ruby).ToArray();
		}
		else {
			musics = musics.OrderBy(n => n.ruby).ToArray();
		}
		return musics;
	}
	
	public MusicInfo[] SortByReleaseTime(bool descend = false)
	{
		if(descend) {
			musics = musics.OrderByDescending(n => n.release_time).ToArray();
		}
		else {
			musics = musics.OrderBy(n => n.release_time).ToArray();
		}
		return musics;
	}
	
	/// <summary>
	/// Fills each music's userScore from the user's all-time high_score, or 0 if never played,
	/// before sorting. That value stays on the MusicInfo objects afterwards. A null userInfo
	/// returns the current order unchanged.
	/// </summary>
	public MusicInfo[] SortByUserScore(UserInfo userInfo, bool descend = false)
	{
		if(userInfo == null) {
			return musics;
		}
		
		// ユーザのスコア情報を見て、
		foreach(var music in musics) {
			var myMusic = userInfo.GetMusic(music.music_id);
			if(myMusic == null) {
				music.userScore = 0;
			}
			else {
				music.userScore = myMusic.high_score;
			}
		}
		
		if(descend) {
			musics = musics.OrderByDescending(n => n.userScore).ToArray();
		}
		else {
			musics = musics.OrderBy(n => n.userScore).ToArray();
		}		
		return musics;
	}
	
	public class MusicInfo
	{
		public int music_id;
		public string title;
		public int length;
		public string ruby;
		public uint release_time;
		public uint last_changed_time_thumb;
		public uint last_changed_time_original;
		public uint last_changed_time_background;
		public uint last_changed_time_play;
		public uint last_changed_time_preview;
		public uint last_changed_time_note;
		
		/// <summary>
		/// Set only by SortByUserScore and used as its sort key.
		/// </summary>
		protected internal int userScore;
	}
}

public class MusicDetail : BeatAPIResponse
{
	public int music_id;
	public string music_title;
	public string lyricist;
	public string composer;
	public string arranger;
	public string description;
	
	public override BeatAPIResponse CreateNew(WWW www)
	{
		return Create(www);
	}
	
	/// <summary>
	/// Cache entries are keyed by music_id as a string, the same key that Create writes.
	/// </summary>
	public override BeatAPIResponse CreateFromCache (string id)
	{
		return BeatCache.GetMusicDetail (id);
		
	}
	
	public static MusicDetail Create(WWW www)
	{
		MusicDetail detail = JsonMapper.ToObject<MusicDetail>(www.text);
		detail.ReadResponseResult(www);
		if(detail.Cachable) {
			BeatCache.SetMusicDetail(detail.music_id.ToString(), www.text);
		}
		return detail;
	}

	public static MusicDetail Create(string jsonText)
	{
		return JsonMapper.ToObject<MusicDetail>(jsonText);
	}
}

public class Ranking : BeatAPIResponse
{
	public enum Period
	{
		None = 0,
		Daily = 1,
		Weekly = 2,
		Monthly = 3
	}
	public RankingItem[] rankings;

	public Ranking ()
	{
	}
	
	/// <summary>
	/// Initializes a new instance of the <see cref="Ranking"/> class.
	/// Merge()のテストで必要
	/// </summary>
	/// <param name='ranking_'>
	/// ランキング項目の配列
	/// </param>
	public Ranking(RankingItem[] ranking_)
	{
		this.rankings = ranking_;
	}

	public override BeatAPIResponse CreateNew(WWW www)
	{
		return Create(www);
	}
	
	/// <summary>
	/// Inserts the user's own score into the fetched ranking and renumbers it. For example, 1:900,
	/// 2:700 (the user), 3:500 with a score of 800 becomes 1:900, 2:800, 3:500. The user's old row
	/// is dropped, and the new one goes before the first lower score.
	/// </summary>
	public void Merge(UserInfo userInfo, int musicId, Period period)
	{
		// 得点を持っていなければマージしない
		int score = userInfo.GetHighScore(musicId, period);
		// With no score for this period, the server list stays as it is.
		if(score == 0) {
			return;
		}
		
		var myCard = userInfo.GetMyCard();
		var myCardId = 0;
		var myCardLevel = 0;
		if(myCard != null) {
			myCardId = myCard.card_id;
			myCardLevel = myCard.level;
		}
			
		// 自分の情報をリストに登録
		var meRanking = new RankingItem(musicId, userInfo.nickname, userInfo.level, myCardId, 1, score, myCardLevel);
		// A null or empty list makes the user the only entry, at rank 1.
		if ((rankings == null) || (rankings.Length == 0)) {
			rankings = new RankingItem[] { meRanking };
		}
		else {
			var newList = new List<RankingItem>();
			// Renumbering starts from whatever rank the first server entry has, so a list that
			// begins at rank 41 keeps 41 at its head.
			int firstRank = rankings[0].rank;
			foreach(var r in rankings) {
				// Rows are matched by nickname only, so every row with the user's nickname is
				// removed before the user is re-added.
				if (!r.nickname.Equals(userInfo.nickname)) {
					r.rank = firstRank;
					newList.Add(r);
					firstRank++;
				}
			}
			
			bool inserted = false;
			for(int i = 0; i < newList.Count; i++) {
				var r = newList[i];
				// Strictly lower, so on a tied score the other player stays ahead of the user.
				if (r.high_score < meRanking.high_score) {
					meRanking.rank = r.rank;
					newList.Insert(i, meRanking);
					inserted = true;
					break;
				}
			}
			// The user has the lowest score and goes at the end.
			if(!inserted) {
				newList.Add(meRanking);
			}
			
			// 念のため0件かどうか
			if(newList.Count == 0) {
				return;
			}
			
			// The head's rank is kept, and every row after it is set to consecutive values, which
			// fixes the ranks shifted by the insertion.
			int rank = newList [0].rank;
			for (int i = 0; i < newList.Count; i++) {
				var r = newList [i];
				r.rank = rank + i;
			}
			rankings = newList.ToArray();
		}
	}
	
	public static Ranking Create(WWW www)
	{
		Ranking result = Create(www.text);
		result.ReadResponseResult(www);
		return result;
	}
	
	/// <summary>
	/// Uses the same two-shape parsing as MessageList.Create(string).
	/// </summary>
	public static Ranking Create(string jsonText)
	{
		Ranking result = null;
		try {
			var internalRanking = JsonMapper.ToObject<RankingItem[]>(jsonText);
			result = new Ranking(internalRanking);
		}
		catch(MissingMethodException) {
			result = JsonMapper.ToObject<Ranking>(jsonText);
		}
		
		return result;
	}
	
	public class RankingItem
	{
		/// <summary>
		/// 音楽ID
		/// </summary>	
		public int music_id;
		
		/// <summary>
		/// ユーザニックネーム
		/// </summary>	
		public string nickname;
		
		/// <summary>
		/// ユーザレベル
		/// </summary>
		public int user_level;
		
		/// <summary>
		/// マイカードID
		/// </summary>
		public int my_card_id;
		
		/// <summary>
		/// 順位
		/// </summary>
		public int rank;
		
		/// <summary>
		/// ハイスコア
		/// </summary>
		public int high_score;
		
		/// <summary>
		/// カードレベル
		/// </summary>
		public int card_level;
		
		public RankingItem()
		{
		}
		
		/// <summary>
		/// Initializes a new instance of the <see cref="Ranking+RankingItem"/> class.
		/// </summary>
		public RankingItem(int musicId, string nickname_, int userLevel, int myCardId, int rank_, int highScore, int cardLevel)
		{
			music_id = musicId;
			nickname = nickname_;
			user_level = userLevel;
			my_card_id = myCardId;
			rank = rank_;
			high_score = highScore;
			card_level = cardLevel;
		}
	}
}

public class CoinList : BeatAPIResponse
{
	public CoinInfo[] coins;
	
	public CoinList(CoinInfo[] coins_)
	{
		this.coins = coins_;
	}
	
	public CoinList()
	{
	}

	public override BeatAPIResponse CreateNew(WWW www)
	{
		return Create(www);
	}
	
	public override BeatAPIResponse CreateFromCache (string id)
	{
		return BeatCache.GetCoinList ();
	}
	
	/// <summary>
	/// Caches the raw text when Cachable, and CreateFromCache later returns that cached list.
	/// </summary>
	public static CoinList Create(WWW www)
	{
		var result = Create(www.text);
		result.ReadResponseResult(www);
		if(result.Cachable) {
			BeatCache.SetCoinList(www.text);
		}
		return result;
		
	}

	/// <summary>
	/// Uses the same two-shape parsing as MessageList.Create(string).
	/// </summary>
	public static CoinList Create(string jsonText)
	{
		CoinList result = null;
		try {
			var internalCoins = JsonMapper.ToObject<CoinInfo[]>(jsonText);
			result = new CoinList(internalCoins);
		}
		catch(MissingMethodException) {
			result = JsonMapper.ToObject<CoinList>(jsonText);
		}
		
		return result;
	}

	public class CoinInfo
	{
		public int coin_id;
		public string coin_name;
		public int payment_price;
		public string product_id;
	}
}

/// <summary>
/// A catalogue entry for a play item. The Type values match the play_item_id values that
/// UserInfo.CountPlayItem looks up.
/// </summary>
public class PlayItem
{
	public enum Type
	{
		StaminaFull = 1,
		BoostFull   = 2,
		BonusPlus   = 3
	}

	public int play_item_id;
	public string play_item_name;
	public string description;
	public int needed_coin;
}

public class PlayItemList : BeatAPIResponse
{
	public PlayItem[] items;
	
	public PlayItemList(PlayItem[] items_)
	{
		this.items = items_;
	}
	
	public PlayItemList()
	{
	}
	
	public override BeatAPIResponse CreateNew(WWW www)
	{
		return Create(www);
	}
	
	public override BeatAPIResponse CreateFromCache (string id)
	{
		return BeatCache.GetPlayItemList ();
	}
	
	/// <summary>
	/// Caches the raw text when Cachable, and CreateFromCache later returns that cached list.
	/// </summary>
	public static PlayItemList Create(WWW www)
	{
		var result = Create(www.text);
		result.ReadResponseResult(www);
		if(result.Cachable) {
			BeatCache.SetPlayItemList(www.text);
		}
		return result;
		
	}

	/// <summary>
	/// Uses the same two-shape parsing as MessageList.Create(string).
	/// </summary>
	public static PlayItemList Create(string jsonText)
	{
		PlayItemList result = null;
		try {
			var internalItems = JsonMapper.ToObject<PlayItem[]>(jsonText);
			result = new PlayItemList(internalItems);
		}
		catch(MissingMethodException) {
			result = JsonMapper.ToObject<PlayItemList>(jsonText);
		}
		
		return result;
	}
}
