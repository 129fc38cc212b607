using System.IO;
using Xunit;

// MapHUD on the map: the shop and no-ads buttons follow the purchases, the EVENTS button the remote settings.
public class MapHudTests
{
	static string Map(Play play, HostOptions options)
	{
		play.Start(options);
		play.ToMap();
		return play.Type("screen");
	}

	static string Settings(string json)
	{
		string file = Path.GetTempFileName();
		File.WriteAllText(file, json);
		return file;
	}

	// Also after a station's popup: its Back brings the HUD back, without the token counter in kids mode.
	[Fact]
	public void KidsModeWithAdFreeHidesTheShopAndNoAdsButtons()
	{
		using (var play = new Play())
		{
			string screen = Map(play, new HostOptions());
			Assert.Contains("Btn_Shop", screen);
			Assert.Contains("Btn_NoAds", screen);
			SaveState.Save("isKidsMode", true);
			SaveState.Save("hasAdFreeMode", true);
			play.Type("wait 1");
			screen = play.Type("screen");
			Assert.DoesNotContain("Btn_Shop", screen);
			Assert.DoesNotContain("Btn_NoAds", screen);
			play.Type("tap 207 1708");
			play.WaitFor("screen", "Btn_Back", 4f);
			play.Type("click Btn_Back");
			screen = play.Type("screen");
			Assert.Contains("Btn_QuickPlay", screen);
			Assert.DoesNotContain("Btn_Plus", screen);
			Assert.DoesNotContain("Btn_Shop", screen);
		}
	}

	[Fact]
	public void TheEventsButtonShowsOnlyWithEventsEnabled()
	{
		string tournaments = Settings("{tournaments:[]}"), on = Settings("{ValreVo_EventsEnabled:true}"), off = Settings("{ValreVo_EventsEnabled:false}");
		using (var play = new Play())
		{
			Assert.Contains("Btn_Events", Map(play, new HostOptions { tournaments = tournaments, remoteSettings = on }));
			Assert.DoesNotContain("Btn_Events", Map(play, new HostOptions { tournaments = tournaments, remoteSettings = off }));
		}
		foreach (string f in new[] { tournaments, on, off }) File.Delete(f);
	}
}
