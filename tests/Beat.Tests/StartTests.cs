using UnityEngine;
using Xunit;

/// <summary>The start: Title's genuine-app check, then a new player's way to MyPage.</summary>
public class StartTests : Fixture
{
	[Fact]
	public void TitleStopsAtTheGenuineAppCheckAndItsButtonQuits()
	{
		Load("Title");
		Assert.True(WaitFor(() => BeatMessageBox.IsShow));
		Assert.Equal("[ff0000]" + Localization.instance.Get("aplication_cracked").Replace("\\n", "\n"), Label("Message").Replace('\u00a0', ' '));
		Run("tap CloseButton");
		Assert.True(Engine.QuitRequested);
	}
}
