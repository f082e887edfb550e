/*
 * Holds the card list response, which may arrive as a bare JSON array of cards or as an object
 * with a cards field, and indexes it by card_id for lookup. Create(www) parses the text, reads the
 * result status and stores the raw text in BeatCache when the response is cachable. Create(string)
 * rebuilds the id index through MakeDictionary on every parse. The grouping queries are built once
 * and kept, and rank strings map to indices 0 to 3.
 */
using LitJson;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// カード一覧のレスポンス
/// </summary>
public class CardList : BeatAPIResponse
{
	/// <summary>
	/// カード情報
	/// </summary>
	public CardInfo[] cards;

	/// <summary>
	/// Each cached grouping holds a deferred LINQ query rather than its results, so it regroups the
	/// current cards array every time it is enumerated.
	/// </summary>
	private IEnumerable<IGrouping<string, CardInfo>> cachedGroupByCharacterName;

	private IEnumerable<IGrouping<string, CardInfo>> cachedGroupByCardRank;

	private IEnumerable<IGrouping<string, CardInfo>> cachedGroupByMusicId;

	/// <summary>
	/// Filled only by MakeDictionary; an instance made with the constructors alone has it empty, so
	/// Get returns null for every id.
	/// </summary>
	private SortedList<int, CardInfo> cardInfoDictionary = new SortedList<int, CardInfo>();

	public class CardInfo
	{
		public const int YES_GOT = 1;

		public const int NO_GOT = 0;

		/// <summary>
		/// カードID
		/// </summary>
		public int card_id;

		/// <summary>
		/// 楽曲ID
		/// </summary>
		public int music_id;

		/// <summary>
		/// カードのレアリティを表す文字列（N/R/SR/SSR）
		/// </summary>
		public string card_rank;

		/// <summary>
		/// 出演キャラクターネーム
		/// </summary>
		public string character_name;

		/// <summary>
		/// カード獲得有無（0=まだ獲得してない、1=獲得済み）
		/// </summary>
		public int got_flag;

		/// <summary>
		/// 情報 サムネイル 変更時間
		/// </summary>
		public uint last_changed_time_thumb;

		/// <summary>
		/// 情報 ミドル 変更時間
		/// </summary>
		public uint last_changed_time_mid;

		/// <summary>
		/// 画像 オリジナル 変更時間
		/// </summary>
		public uint last_changed_time_original;

		/// <summary>
		/// 画像 背景 変更時間
		/// </summary>
		public uint last_changed_time_background;
	}

	public CardList(CardInfo[] cards_)
	{
		this.cards = cards_;
	}

	/// <summary>
	/// 中身のないインスタンスの生成。
	/// </summary>
	public CardList() : base()
	{
	}

	/// <summary>
	/// 新しいレスポンスを生成する。
	/// </summary>
	/// <param name="www">HTTPレスポンス</param>
	public override BeatAPIResponse CreateNew(UnityEngine.WWW www)
	{
		return CardList.Create(www);
	}

	public override BeatAPIResponse CreateFromCache(string id)
	{
		// キャッシュからレスポンスを生成する。
		return BeatCache.GetCardList();
	}

	/// <summary>
	/// HTTPレスポンスからインスタンスを生成する。
	/// </summary>
	/// <param name="www">HTTPレスポンス</param>
	/// <returns>生成されたインスタンス</returns>
	public static CardList Create(UnityEngine.WWW www)
	{
		CardList response = Create(www.text);
		response.ReadResponseResult(www);

		if (response.Cachable)
		{
			BeatCache.SetCardList(www.text);
		}

		return response;
	}

	public static CardList Create(string jsonText)
	{
		CardList response = null;
		// 日本語処理でのハマり回避のため、２つの書式で変換を試みる
		try
		{
			// A bare array maps directly; if LitJson throws MissingMethodException for it, the
			// text is mapped as an object with a cards field instead. Any other exception
			// propagates.
			CardInfo[] _cards = JsonMapper.ToObject<CardInfo[]>(jsonText);
			response = new CardList(_cards);
		}
		catch (System.MissingMethodException)
		{
			response = JsonMapper.ToObject<CardList>(jsonText);
		}

		// Runs after either branch, so lookups work whichever JSON shape arrived.
		response.MakeDictionary();

		return response;
	}

	private void MakeDictionary()
	{
		this.cardInfoDictionary.Clear();

		foreach (var card in this.cards)
		{
			// Add throws ArgumentException on a duplicate card_id, and a null cards array throws
			// in the foreach.
			this.cardInfoDictionary.Add(card.card_id, card);
		}
	}

	/// <summary>
	/// キャラクターごとのカード情報
	/// </summary>
	/// <returns></returns>
	public IEnumerable<IGrouping<string, CardInfo>> GroupByCharacterName()
	{
		if (this.cachedGroupByCharacterName == null)
		{
			this.cachedGroupByCharacterName = this.cards.GroupBy(card => card.character_name, card => card);
		}

		return this.cachedGroupByCharacterName;
	}

	/// <summary>
	/// レアリティごとのカード情報
	/// </summary>
	/// <returns></returns>
	public IEnumerable<IGrouping<string, CardInfo>> GroupByCardRank()
	{
		if (this.cachedGroupByCardRank == null)
		{
			this.cachedGroupByCardRank = this.cards.GroupBy(card => card.card_rank, card => card);
		}
		return this.cachedGroupByCardRank;
	}

	/// <summary>
	/// 楽曲ごとのカード情報
	/// </summary>
	/// <returns></returns>
	public IEnumerable<IGrouping<string, CardInfo>> GroupByMusic()
	{
		if (this.cachedGroupByMusicId == null)
		{
			this.cachedGroupByMusicId = this.cards.GroupBy(card => card.music_id.ToString(), card => card);
		}
		return this.cachedGroupByMusicId;
	}

	public CardInfo Get(int cardId)
	{
		if (this.cards != null)
		{
			CardInfo info = null;
			this.cardInfoDictionary.TryGetValue(cardId, out info);
			return info;
		}
		return null;
	}

	public static int CardRankToIndex(string cardRank)
	{
		// The index is the position in this order, so "SR" gives 2 and "SSR" gives 3; an unknown
		// or null rank falls back to 0, the same as "N".
		string[] cardRanks = { "N", "R", "SR", "SSR" };
		for (int rank = 0; rank < cardRanks.Length; ++rank)
		{
			if (cardRanks[rank] == cardRank)
			{
				return rank;
			}
		}
		return 0;
	}

	public int[] GetCardRankIndices(int cardId)
	{
		// Wraps one id in a one-element array so both overloads share one path; only card_id is
		// read from it, so the 0 passed to GotCardInfo does not change the result.
		return this.GetCardRankIndices(new GotCardInfo[] { new GotCardInfo(cardId, 0) });
	}

	public int[] GetCardRankIndices(GotCardInfo[] gotCards)
	{
		var rankIndices = new List<int>();
		if (gotCards != null)
		{
			foreach (GotCardInfo gotCard in gotCards)
			{
				CardInfo card = this.Get(gotCard.card_id);
				if(card != null) {
					var cardRankIndex = CardRankToIndex(card.card_rank);
					Debug.Log(card.card_rank + " : " + cardRankIndex + " : " + card.character_name);
					rankIndices.Add(cardRankIndex);
				}
				else
				{
					// Unknown ids add 0, so the output keeps one entry per input in the same
					// order; a null input yields an empty array.
					rankIndices.Add(0);
				}
			}
		}
		return rankIndices.ToArray();
	}
}
