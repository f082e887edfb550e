/*
 * Feeds raw server answers from Get into LoginResult and CardDetail. A second login under an
 * already used nickname fails as an exceptional InvalidRequest that keeps the server's own
 * message. A card id the server doesn't know gives a fatal InparsableResponse.
 */
using Xunit;

/// <summary>How answers of the server become BeatAPIResponse results.</summary>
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
}
