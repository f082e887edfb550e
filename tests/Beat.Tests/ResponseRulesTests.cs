using System;
using System.Security.Cryptography;
using System.Text;
using Xunit;

/// <summary>How answers of the server become BeatAPIResponse results, and what the jobs read from UserInfo.</summary>
public class ResponseRulesTests : Fixture
{
	[Fact]
	public void AnErrorInTheBodyIsShownAsTheServerWroteItAndKeepsThePlayerOnScreen()
	{
		string name = NewName();
		Assert.True(new LoginResult().CreateNew(Get("users/login?nickname=" + name)).Success);
		var again = new LoginResult().CreateNew(Get("users/login?nickname=" + name));
		Assert.False(again.Success);
		Assert.Equal(BeatErrorCode.InvalidRequest, again.ErrorCode);
		Assert.Equal(BeatErrorHandleType.Exceptional, again.ErrorType);
		Assert.Equal("This nickname is already used.", again.Message);
	}

	[Fact]
	public void AnUnknownIdIsFatal()
	{
		var response = new CardDetail().CreateNew(Get("cards/show?card_id=9999&os=2"));
		Assert.False(response.Success);
		Assert.Equal(BeatErrorCode.InparsableResponse, response.ErrorCode);
		Assert.Equal(BeatErrorHandleType.Fatal, response.ErrorType);
	}

	[Fact]
	public void UserInfoGivesTheNewPlayersCardsSongsAndItems()
	{
		var login = (LoginResult)new LoginResult().CreateNew(Get("users/login?nickname=" + NewName()));
		var info = (UserInfo)new UserInfo().CreateNew(Get("users/show?sid=" + login.sid + "&detail=1"));
		Assert.True(info.Success);
		Assert.True(info.HasMyCard());
		Assert.True(info.IsMyCard(info.my_user_card_id));
		Assert.Equal(info.GetMyCard().card_id, info.GetCardByUserCardId(info.my_user_card_id).card_id);
		Assert.Equal(1, info.CountPlayItem(PlayItem.Type.StaminaFull));
		Assert.True(info.HasMusic(1));
		Assert.False(info.HasMusic(4));
		Assert.False(info.IsCardBoxFull);
		Assert.InRange(info.RatioToNextLevel(), 0f, 1f);
	}

	class Loader : BeatAssetBundleLoader
	{
		public string FileName(string path, string queries) { return GenerateFileName(path, queries); }
		public string Key(string fileName, int version) { return GenerateKey(fileName, version); }
	}

	[Fact]
	public void BundleNamesHashTheRequestAndKeysAddTheVersion()
	{
		var loader = new UnityEngine.GameObject("loader").AddComponent<Loader>();
		string name = loader.FileName("musics/audio", "sid=a&music_id=1&os=2&audio_type=play");
		string hash = Convert.ToHexString(SHA1.HashData(Encoding.UTF8.GetBytes("musics/audiosid=a&music_id=1&os=2&audio_type=play"))).ToLower();
		Assert.Equal(hash + ".unity3d", name);
		Assert.Equal(name + "_3", loader.Key(name, 3));
	}
}
