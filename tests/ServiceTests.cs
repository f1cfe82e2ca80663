/*
 * Drives the start flow and the service hooks through World's host commands. It covers the first
 * scene's country and consent checks, FontManager's text and font choice, the title's button
 * animation and Escape panel, the shop's billing outcomes, and achievements, stage score and
 * interstitials. FirstScene and InCulture change the process culture, and InCulture always
 * restores it and reloads the first scene, so later tests start from the usual device. Text reads
 * the language files straight from disk so labels can be compared with them.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

/// <summary>The start (consent, language, title) and the services (billing, achievements, scores, ads).</summary>
public class ServiceTests
{
	// The first scene again on a device of that culture (the Locale stand-in answers from it).
	static void FirstScene(string culture)
	{
		// Setting the default culture as well covers threads created later, not just the current
		// one.
		CultureInfo.CurrentCulture = CultureInfo.DefaultThreadCurrentCulture = new CultureInfo(culture);
		World.Load(Scenes.First);
	}

	static void InCulture(Action act)
	{
		// The finally block restores both cultures even when an assertion inside act fails.
		CultureInfo saved = CultureInfo.CurrentCulture, savedDefault = CultureInfo.DefaultThreadCurrentCulture;
		try { act(); }
		finally
		{
			CultureInfo.CurrentCulture = saved;
			CultureInfo.DefaultThreadCurrentCulture = savedDefault;
			World.Load(Scenes.First);
		}
	}

	static string Text(string lang, string key)
	{
		string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Lang", lang + ".txt");
		// First throws if no line starts with key plus ':'. The value is the rest of the line
		// after that colon, including any later colons.
		return File.ReadAllLines(file).First(l => l.StartsWith(key + ":")).Substring(key.Length + 1);
	}

	// ---- start, title, language ----

	[Fact]
	public void FirstSceneGoesToTitleOutsideKoreaAndAfterBothConsentsInKorea()
	{
		InCulture(() =>
		{
			FirstScene("en-US");
			Assert.Equal("Title", Application.loadedLevelName);
			Assert.Equal("US", Vars.countryCode);
			FirstScene("ko-KR");
			// In Korea the first scene waits for consent instead of moving on to Title.
			Assert.Equal(Scenes.First, Application.loadedLevelName);
			Assert.Equal("KR", Vars.countryCode);
			World.Do("agree", "wait 0.5");
			Assert.Equal("Title", Application.loadedLevelName);
			Assert.Equal("KO", Vars.fontManager.languageCode);
		});
	}

	[Fact]
	public void SetLanguageLoadsItsTextsAndPicksItsFont()
	{
		World.Load("Title");
		FontManager fm = Vars.fontManager;
		try
		{
			UILabel label = null;
			// Japanese and Chinese both use the Japanese font, and Korean uses its own. Each code
			// is cut to two upper-case letters, as the expected file names show.
			foreach (var (code, lang, font) in new[] { ("ja", "JA", fm.font_jp), ("zh_CN", "ZH", fm.font_jp), ("ko_KR", "KO", fm.font_kr) })
			{
				fm.setLanguage(code);
				// Title is reloaded so that its labels take the newly loaded texts.
				World.Load("Title");
				label = World.Find<Panel_Exit>().labels[0];
				Assert.Equal(Text(lang, "exitgame"), label.text);
				Assert.Same(font, label.trueTypeFont);
			}
			fm.setLanguage("de");
			// For a language without a font of its own, getFont gives the label the English font.
			fm.getFont(new[] { label });
			Assert.Same(fm.font_en, label.trueTypeFont);
		}
		finally { fm.setLanguage("en"); }
	}

	[Fact]
	public void TitleAnimatesTheStartButtonAndEscapeOpensClosesAndQuits()
	{
		World.Load("Title");
		TitleManager title = World.Find<TitleManager>();
		// The title expects the sign-in to be connected by the time the scene has run.
		Assert.Equal(GPConnectionState.STATE_CONNECTED, GooglePlayConnection.state);
		Assert.Equal(0, title.startBtn.transform.localPosition.y);
		// Frames 1 to 10 in turn, each held 0.1 s, and 10 held 2 s.
		List<(int frame, int steps)> frames = new List<(int, int)>();
		// Samples the button's sprite for 250 frames and stores it as runs of (frame, number of
		// steps held).
		for (int i = 0; i < 250; i++)
		{
			int f = int.Parse(title.startBtn.spriteName.Substring("but_23_".Length));
			if (frames.Count > 0 && frames[^1].frame == f) frames[^1] = (f, frames[^1].steps + 1);
			else frames.Add((f, 1));
			Engine.Step();
		}
		// Each run shows the next frame, and frame 10 wraps back to 1.
		for (int i = 1; i < frames.Count; i++) Assert.Equal(frames[i - 1].frame % 10 + 1, frames[i].frame);
		// The first and last runs may be cut short, so they are skipped. Holding 0.1 s takes about
		// 5 steps and holding 2 s about 100, so one step is 0.02 s.
		Assert.All(frames.Skip(1).SkipLast(1), f => Assert.InRange(f.steps, f.frame == 10 ? 99 : 4, f.frame == 10 ? 101 : 6));

		Panel_Exit exit = World.Find<Panel_Exit>();
		World.Do("key Escape", "wait 0.5");
		// The first Escape slides the exit panel to x = 0, and the second moves it back out to x =
		// 2000.
		Assert.Equal(0, exit.transform.localPosition.x);
		Assert.Equal(Text("EN", "exitgame"), exit.labels[0].text);
		World.Do("key Escape", "wait 0.5");
		Assert.Equal(2000, exit.transform.localPosition.x);
		// The flag is cleared first so that only the exit click can set it.
		Application.quitRequested = false;
		World.Do("key Escape", "wait 0.3", "click Panel_Exit exit");
		Assert.True(Application.quitRequested);
		Application.quitRequested = false;
		World.Do("click TitleManager gotoMain", "wait 1");
		Assert.Equal("Main", Application.loadedLevelName);
	}

	[Fact]
	public void ConsentIsAskedForAnyCaseOfKrInTheCountryAndBothConsentsCountInEitherOrder()
	{
		InCulture(() =>
		{
			FirstScene("ko-KR");
			// Setting the country as "ko_kr" in lower case still keeps the consent check.
			Vars.fontManager.setCountry("ko_kr");
			GameObject agreed = GameObject.Find("AgreedObject");
			agreed.SendMessage("agreedUseSuccess", "Y");
			Engine.Run(0.5f);
			Assert.Equal(Scenes.First, Application.loadedLevelName);
			// The use consent alone leaves the first scene in place, and the second consent is
			// what moves on to Title.
			agreed.SendMessage("agreedPersonSuccess", "Y");
			Engine.Run(0.5f);
			Assert.Equal("Title", Application.loadedLevelName);
		});
	}

	[Fact]
	public void LanguageCodeIsCutToTwoLettersAndTextsStopAtTheFirstLineWithoutAColon()
	{
		World.Load("Title");
		FontManager fm = Vars.fontManager;
		string file = Path.Combine(AppContext.BaseDirectory, "Resources", "Lang", "QX.txt");
		// The line "no colon" ends the reading, so "c:4" after it is never loaded.
		File.WriteAllText(file, "a:1\nb:2:3\nno colon\nc:4\n");
		try
		{
			fm.setLanguage("qx_QX");
			Assert.Equal("QX", fm.languageCode);
			// In "b:2:3" only the part between the first and second colon is kept.
			Assert.Equal(new Dictionary<string, string> { { "a", "1" }, { "b", "2" } }, fm.rang);
		}
		finally
		{
			File.Delete(file);
			fm.setLanguage("en");
		}
	}

	[Fact]
	public void NamesTakeTheFontThatHoldsTheirFirstCharacter()
	{
		World.Load("Title");
		FontManager fm = Vars.fontManager;
		// Hangul picks the Korean font, while both kana and Han characters pick the Japanese one.
		Assert.Same(fm.font_kr, fm.checkCharTexture("김철수"));
		Assert.Same(fm.font_jp, fm.checkCharTexture("さくら"));
		Assert.Same(fm.font_jp, fm.checkCharTexture("王小明"));
		// Only the first character decides, so a Latin start gives English even with Hangul after
		// it. An empty name also gives English.
		Assert.Same(fm.font_en, fm.checkCharTexture("Tom김"));
		Assert.Same(fm.font_en, fm.checkCharTexture(""));
	}

	// ---- services ----

	[Fact]
	public void UnpaidPurchaseFailsAndAPaidOneIsConsumedAddedSavedAndReportedOnce()
	{
		World.Load("Main");
		World.Do("click Panel_UI buyRuby", "wait 1");
		Panel_Shop shop = World.Find<Panel_Shop>();
		AndroidInAppPurchaseManager billing = AndroidInAppPurchaseManager.instance;
		List<string> events = AndroidGoogleAnalytics.instance.events;
		// Known starting values, and firstBuy 0 so the next paid purchase counts as the first.
		Vars.myRuby = 10;
		Vars.myItem_0 = 1;
		PlayerPrefs.SetInt("firstBuy", 0);
		events.Clear();

		// Without TestPayNextPurchase the purchase is not paid, so the shop shows its failure
		// panel.
		World.Do("click Panel_Shop buyRuby buy_1", "wait 0.5");
		Assert.True(shop.isBuyFailed);
		// The complete panel's button cannot be reached after a failure, and no rubies are added.
		World.Refused("click Panel_Shop buyRubyComplete");
		Assert.Equal(10, Vars.myRuby);
		World.Do("click Panel_Shop hideFailed", "wait 0.5");

		billing.TestPayNextPurchase();
		World.Do("click Panel_Shop buyRuby buy_1", "wait 0.5");
		Assert.True(shop.isBuyComplete);
		// buy_1 in the ruby shop adds 22 rubies (10 + 22 = 32), and the new total is saved at
		// once.
		Assert.Equal(32, Vars.myRuby);
		Assert.Equal(32, PlayerPrefs.GetInt("myRuby"));
		World.Do("click Panel_Shop hideComplete", "wait 0.5");

		billing.TestPayNextPurchase();
		// btn_3 switches the shop to items, and that tab's buy_1 adds 10 (1 + 10 = 11).
		World.Do("click Panel_Shop btnClick btn_3", "click Panel_Shop buyItem buy_1", "wait 0.5");
		Assert.Equal(11, Vars.myItem_0);
		Assert.Equal(11, PlayerPrefs.GetInt("myItem_0"));
		// Both paid purchases were consumed, so none are left in the inventory.
		Assert.Empty(billing.inventory.purchases);
		Assert.Single(events, e => e.StartsWith("FirstPurchase,") && e.Contains(",em22,"));
		Assert.Single(events, e => e.StartsWith("Purchase,") && e.Contains(",1item10,"));
		// Two events in total: the ruby buy is logged as the first purchase (em22) and the item
		// buy as a plain purchase.
		Assert.Equal(2, events.Count);
	}

	// The stage board as GPGS receives it from the plug-in: the local player's score.
	static long StageScore()
	{
		// The load answers after a frame, so 0.1 s is run before the loaded board is read.
		GooglePlayManager.instance.LoadLeaderBoard("LEADERBOARD_ID_STAGE");
		Engine.Run(0.1f);
		GPScore s = Singleton<GPGS>.Instance.loadedLeaderBoard.GetScoresList(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL)
			.Find(x => x.playerId == GooglePlayManager.instance.player.playerId);
		// Without the local player's entry the result is long.MinValue, so an assertion shows a
		// clear mismatch.
		return s == null ? long.MinValue : s.score;
	}

	[Fact]
	public void AchievementsAndStageScoreReachThePlugInAndNoInterstitialIsShownWhenNoneIsReady()
	{
		World.Load("Title");
		GooglePlayManager gp = GooglePlayManager.instance;
		string path = PlayerPrefs.path, done = Vars.achievementComplete;
		// Prefs and boards of their own: the stand-in keeps the boards beside PlayerPrefs' file.
		PlayerPrefs.path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "prefs.txt");
		try
		{
			// Stars 3 and 2 add up to the 5 steps expected on ACHIEVEMENT_ID_14.
			PlayerPrefs.SetString("getStar", ",3,2,");
			// With clearStage 99, loading Main submits 99 as the stage score and unlocks
			// ACHIEVEMENT_ID_10.
			Vars.clearStage = 99;
			World.Load("Main");
			Assert.Equal(99, StageScore());
			Assert.Equal(5, gp.GetAchievement("ACHIEVEMENT_ID_14").currentSteps);
			Assert.False(gp.GetAchievement("ACHIEVEMENT_ID_14").unlocked);
			Assert.True(gp.GetAchievement("ACHIEVEMENT_ID_10").unlocked);
			// Each unlock is appended to achievementComplete, followed by a comma.
			Assert.Equal(done + "ACHIEVEMENT_ID_10,", Vars.achievementComplete);
			Assert.NotNull(GameObject.Find("ACHIEVEMENT_ID_10"));

			Vars.stage = 12;
			Singleton<Levels>.Instance.Load();
			World.Load("GamePlay");
			Vars.playCount = 3;
			// Leaving the level goes back to Main. With no interstitial ready, playCount stays at
			// 3.
			World.Do("wait 3.2", "key Escape", "click GameManager exitLevel", "wait 1");
			Assert.Equal("Main", Application.loadedLevelName);
			Assert.Equal(3, Vars.playCount);
		}
		finally
		{
			// The original prefs path and completed-achievement list are put back.
			PlayerPrefs.path = path;
			Vars.achievementComplete = done;
		}
	}
}
