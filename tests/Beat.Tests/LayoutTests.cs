/*
 * Checks how the UI root fits each screen size and which layout it picks, then how drags move the
 * Introduction pages, the Message list and Album rows, how the song title scrolls, the MyPage fade
 * and the Card window's height. Each test sets the screen or registers a player, loads a scene,
 * steps frames and reads positions and scales off named transforms. At, Root and Frames wrap the
 * scene lookup and the frame stepping, so the assertions read values only after the layout has
 * settled.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Screen fit and the long/standard layouts, the Introduction pager, dragged lists, the title scroll and the fade-in.</summary>
public class LayoutTests : Fixture
{
	/// <summary>
	/// Dereferences the result of Find, so a missing object fails the test with a null reference
	/// rather than an assertion; checks where absence is the point call Commands.Find directly.
	/// </summary>
	static Transform At(string name) { return Commands.Find(name).transform; }

	static UIRoot Root() { return (UIRoot)Object.FindObjectOfType(typeof(UIRoot)); }

	/// <summary>
	/// The fit is applied over the frames after Load, so callers step twice before reading heights
	/// and positions.
	/// </summary>
	static void Frames(int n) { for (int i = 0; i < n; i++) Engine.Step(); }

	[Fact]
	public void ThisPhoneGetsTheStandardLayoutAndATallOneTheLongLayout()
	{
		Register();
		Load("MyPage");
		Frames(2);
		// The root scale is 2 over the manual height, 2/960 here, and is checked to six decimals.
		Assert.Equal(960, Root().manualHeight);
		Assert.Equal(2f / 960, Root().transform.localScale.y, 6);
		Assert.NotNull(Commands.Find("Background"));
		Assert.Null(Commands.Find("BackgroundLong"));
		Assert.Equal(-400f, At("Menu").localPosition.y);
		Load("Message");
		Assert.Equal(new Vector3(300f, 720f, -40f), new Vector3(At("Items").localPosition.y, At("ListFrame").localScale.y, At("ListFrame").localPosition.y));

		// 640x1136 is 176 units taller than 640x960, and the long layout moves by that amount:
		// Menu goes 88 down (-400 to -488), Items 88 up (300 to 388), and ListFrame grows by 176
		// (720 to 896).
		Engine.SetScreen(640, 1136);
		Load("MyPage");
		Frames(2);
		Assert.Equal(1136, Root().manualHeight);
		Assert.Null(Commands.Find("Background"));
		Assert.NotNull(Commands.Find("BackgroundLong"));
		Assert.Equal(-488f, At("Menu").localPosition.y);
		Load("Message");
		Assert.Equal(new Vector3(388f, 896f, -40f), new Vector3(At("Items").localPosition.y, At("ListFrame").localScale.y, At("ListFrame").localPosition.y));
		Load("Card");
		// On the long layout the closed-panel card window is 1016 tall, which is 840 plus the 176
		// extra units.
		Assert.Equal(new Vector2(-60f, 1016f), new Vector2(At("CardWindow").localPosition.y, At("CardWindow").localScale.y));
		Load("Help");
		Assert.Equal(936f, At("WebView").localScale.y);
	}

	[Fact]
	public void LayoutIsLongAtOrBelowAspect0_5635AndTheRootShows640UnitsAcross()
	{
		// width, height -> long layout, root height (also that of the older fit on ResultUpdate, designed for 640x960)
		foreach (int[] c in new[] { new[] { 768, 1024, 0, 960 }, new[] { 750, 1334, 1, 1138 }, new[] { 1080, 2340, 1, 1386 }, new[] { 600, 1024, 0, 1092 } }) {
			// Aspect is width over height. 768/1024=0.75 and 600/1024≈0.586 stay standard, while
			// 750/1334≈0.562 and 1080/2340≈0.462 go long. Height is 640 units across scaled to the
			// screen: 1334*640/750≈1138, 2340*640/1080≈1386 and 1024*640/600≈1092, but never below
			// 960, so 768x1024 gets 960.
			Engine.SetScreen(c[0], c[1]);
			Load("Introduction");
			Engine.Step();
			var fit = (NGUIExScalableUIRoot)Object.FindObjectOfType(typeof(NGUIExScalableUIRoot));
			Assert.Equal(c[2] == 1, fit.longLayout);
			Assert.Equal(c[3], Root().manualHeight);
			// With automatic off, the root takes manualHeight rather than the screen's pixel
			// height.
			Assert.False(Root().automatic);
			// ResultUpdate must reach the same height for the same screen.
			Load("ResultUpdate");
			Engine.Step();
			Assert.Equal(c[3], Root().manualHeight);
		}
	}

	/// <summary>
	/// Single throws unless exactly one of Dot1 to Dot3 has an active On child, so a pager with no
	/// dot lit, or with two lit, fails the test.
	/// </summary>
	static int Page()
	{
		return Enumerable.Range(1, 3).Single(i => Commands.Find("Dot" + i + "/On") != null);
	}

	[Fact]
	public void IntroductionPagesOnePagePerDragAndItsDotsFollow()
	{
		Load("Introduction");
		Transform camera = At("PageCamera");
		Assert.Equal(1, Page());
		// A 300-unit drag turns one page, and the camera then rests about 540 units per page along
		// x.
		Run("drag Page1 -300 0", "wait 1");
		Assert.Equal(2, Page());
		Assert.InRange(camera.localPosition.x, 535f, 540f);
		// A 100-unit drag is too short to turn the page, so the camera settles back near page 2.
		Run("drag Page2 -100 0", "wait 1");
		Assert.Equal(2, Page());
		Assert.InRange(camera.localPosition.x, 535f, 545f);
		Run("drag Page2 -300 0", "wait 1");
		Assert.Equal(3, Page());
		// A drag past the last page, or before the first, leaves the page unchanged.
		Run("drag Page3 -300 0", "wait 1");
		Assert.Equal(3, Page());
		Assert.InRange(camera.localPosition.x, 1075f, 1080f);
		Run("drag Page3 300 0", "wait 1", "drag Page2 300 0", "wait 1");
		Assert.Equal(1, Page());
		Run("drag Page1 300 0", "wait 1");
		Assert.Equal(1, Page());
		Assert.InRange(camera.localPosition.x, 0f, 5f);
	}

	[Fact]
	public void MessageListScrollsWhenAnItemIsDraggedAndItsBarFitsTheList()
	{
		Register();
		Load("Message");
		// Waiting for the third clone means the list has been filled before the bar is measured.
		Assert.True(WaitFor(() => Commands.Find("Item(Message)(Clone)#3") != null));
		Frames(2);
		// The bar is 360 long, and its position plus half that length, 180, comes to 320.
		Assert.Equal(360f, At("ScrollBar").localScale.y);
		Assert.Equal(320f, At("ScrollBar").localPosition.y + 180f);
		// The drag starts on an item rather than on the list, and the list camera must still
		// follow it by roughly the 200 units dragged.
		Run("drag Item(Message)(Clone) 0 200");
		Assert.InRange(At("MessageCamera").localPosition.y, -300f, -190f);
	}

	[Fact]
	public void AlbumCardsPassVerticalDragsToTheirRowAndKeepHorizontalOnes()
	{
		Register();
		Load("Album");
		Assert.True(WaitFor(() => Commands.Find("AlbumCard(Clone)#3") != null && !NGUIExUILoading.IsShow));
		Transform camera = At("ThumbCamera");
		// A vertical drag on a card moves the row's camera. The horizontal drag after it must
		// leave the camera exactly where the first drag put it.
		Run("drag AlbumCard(Clone)#3 0 200", "wait 1.5");
		Vector3 moved = camera.localPosition;
		Assert.True(moved.y < -190f);
		Run("drag AlbumCard(Clone)#3 200 0", "wait 0.5");
		Assert.Equal(moved, camera.localPosition);
	}

	[Fact]
	public void ALongTitleScrollsAfterItsDelayAndAShortOneStandsStill()
	{
		Register();
		Load("MusicSelect");
		// The first song's title is long. After its delay it must move left past -20 within 4
		// seconds.
		Assert.True(WaitFor(() => Label("MusicName") == "はじまりのビート"));
		Transform title = At("MusicName");
		Assert.True(WaitFor(() => title.localPosition.x < -20f, 4));
		// Two wheel drags switch to a song with a short title, whose label is back at zero and
		// stays there.
		Run("drag Wheel 100 0", "drag Wheel 100 0", "wait 2");
		Assert.Equal("そらのうた", Label("MusicName"));
		Assert.Equal(Vector3.zero, title.localPosition);
	}

	[Fact]
	public void MyPageFadesInFromBlack()
	{
		Register();
		Load("MyPage");
		// While the fade lasts, show reports its level with two decimals. It is still fading 0.35
		// s in and gone by 0.95 s.
		Assert.Matches(@"^scene MyPage\nscreen faded 0\.\d\d\n", Run("show"));
		Assert.Contains("screen faded", Run("wait 0.35", "show"));
		Assert.DoesNotContain("screen faded", Run("wait 0.6", "show"));
	}

	[Fact]
	public void CardWindowIsTallWhileTheEvolutionPanelIsClosed()
	{
		Register();
		Load("Card");
		Transform window = At("CardWindow");
		// With the panel closed the window sits at -60 and is 840 tall. Each toggle waits 0.6 s
		// for the move, and opening makes it 240 at 240.
		Assert.Equal(new Vector2(-60f, 840f), new Vector2(window.localPosition.y, window.localScale.y));
		Run("tap EvolutionOpenButton", "wait 0.6");
		Assert.Equal(new Vector2(240f, 240f), new Vector2(window.localPosition.y, window.localScale.y));
		Run("tap EvolutionOpenButton", "wait 0.6");
		Assert.Equal(new Vector2(-60f, 840f), new Vector2(window.localPosition.y, window.localScale.y));
	}
}
