/*
 * Tests the menu scenes end to end by setting static Vars and PlayerPrefs, loading a scene through
 * World, driving it with scripted touches, clicks, key presses and waits, then checking panel
 * positions, sprite names and saved values. The managers are looked up again after every load,
 * SaveStars writes the star string the map reads, and Shown treats a panel at its local origin as
 * visible. All tests share one static game state, so tests set the values they rely on before
 * loading "Main". The tests after "the rules" call single rules directly instead of following a
 * user path.
 */
using System.Collections.Generic;
using System.Linq;
using LitJson;
using UnityEngine;
using Xunit;

public class MenuTests
{
	// The world is started before a test sets the Vars and PlayerPrefs that a scene then reads.
	static MenuTests() { World.Load("Title"); }

	/// <summary>
	/// Each read searches the world again, so after a World.Load these return the component of the
	/// newly loaded scene, not one left over from an earlier scene.
	/// </summary>
	static MenuManager Menu { get { return World.Find<MenuManager>(); } }
	static Panel_UI_Side Side { get { return World.Find<Panel_UI_Side>(); } }
	static Panel_Shop Shop { get { return World.Find<Panel_Shop>(); } }
	static Panel_notEnough NotEnough { get { return World.Find<Panel_notEnough>(); } }

	// Saves stars as a won level does ("getStar", read again by the map), keeping the other stages'.
	static void SaveStars(params int[] stageStar)
	{
		// Arguments come in pairs of stage and star count, so SaveStars(1, 3, 2, 1) sets star[1] =
		// 3 and star[2] = 1 and leaves the other stages as they were.
		for (int i = 0; i < stageStar.Length; i += 2) Vars.star[stageStar[i]] = stageStar[i + 1];
		// Skip(1) drops index 0, so after a Split on ',' position n holds stage n's stars. For
		// example, three stages with stars 3, 1 and 2 give "0,3,1,2,0". PlayTests reads
		// Split(',')[2] as stage 2 because of this layout.
		PlayerPrefs.SetString("getStar", "0," + string.Join(",", Vars.star.Skip(1).Take(Vars.totalStage)) + ",0");
	}

	/// <summary>
	/// Both coordinates must be exactly 0, so a panel still sliding into place counts as hidden.
	/// This is why the tests wait before calling it.
	/// </summary>
	static bool Shown(Component c) { return c.transform.localPosition.x == 0 && c.transform.localPosition.y == 0; }

	// The map, and the quest panel opened from its side menu.
	static void OpenQuests()
	{
		// Loading "Main" again rebuilds the quest list from the current PlayerPrefs, so a reward
		// saved after an earlier call is read back.
		World.Load("Main");
		World.SideMenu("quest");
		World.Do("wait 1");
	}

	[Fact]
	public void MapShowsSavedLocksAndStarsAndATapOpensTheStagePanelWithItsGoals()
	{
		Vars.clearStage = 3;
		// Stage 4 has 0 stars and is the first stage past clearStage 3. It should therefore show
		// neither stars nor a lock, while stage 5 is still locked.
		SaveStars(1, 3, 2, 1, 3, 2, 4, 0);
		World.Load("Main");
		// Buttons are taken in child order, so b[i] is stage i + 1 and its count must match
		// totalStage.
		StageBtn[] b = Menu.stageBtns.transform.Cast<Transform>().Select(t => t.GetComponent<StageBtn>()).ToArray();
		Assert.Equal(Vars.totalStage, b.Length);
		Assert.Equal(new[] { "board_2", "star_3_fill" }, new[] { b[0].bg.spriteName, b[0].starImg.spriteName });
		Assert.False(b[3].starImg.enabled || b[3].lockImg.enabled);
		Assert.True(b[4].lockImg.enabled);
		World.Do("touch 134 470", "wait 1");
		Assert.Equal(PanelName.Map, Vars.currentPanelName);
		World.Do("touch 514 320", "wait 1.2");
		Panel_selectStage st = World.Find<Panel_selectStage>();
		Assert.Equal(PanelName.Stage, Vars.currentPanelName);
		Assert.True(Shown(st));
		Assert.Equal("3", st.stageTxt.text);
		// Stage 3 was saved with 2 stars, so only the first two star images are on.
		Assert.Equal(new[] { true, true, false }, new[] { st.star_1.enabled, st.star_2.enabled, st.star_3.enabled });
		// The mission JSON is [mode, limit, mission], and element 1 is the move limit shown as
		// "MOVE : n".
		Assert.Equal("MOVE : " + JsonMapper.ToObject(Levels.mission)[1], st.smallMission_1_Txt.text);
	}

	[Fact]
	public void PlaySpendsAHeartAndWithNoneThePopupLeadsToTheShopsHeartTab()
	{
		Vars.clearStage = 0;
		World.Load("Main");
		Vars.myHeart = 2;
		// A charge only 100 s old means no heart is added during the waits, so the saved count is
		// exactly 2 - 1 = 1.
		Vars.lastHeartChargeTime = Menu.curTimeToInt() - 100;
		World.Do("touch 404 170", "wait 1", "click Panel_Stage startStage playBtn", "wait 1");
		Assert.Equal("GamePlay", Application.loadedLevelName);
		Assert.Equal(1, PlayerPrefs.GetInt("myHeart"));
		World.Load("Main");
		Vars.myHeart = 0;
		// With zero hearts and a clock reset this instant, Play must be refused and the heart
		// popup shown instead of loading GamePlay.
		Vars.lastHeartChargeTime = Menu.curTimeToInt();
		World.Do("touch 404 170", "wait 1", "click Panel_Stage startStage playBtn", "wait 1");
		Assert.Equal("Main", Application.loadedLevelName);
		Assert.True(Shown(NotEnough));
		Assert.Equal("bubble_heart_big", NotEnough.img.spriteName);
		World.Do("click Panel_notEnough close", "wait 1.5");
		Assert.Equal(PanelName.Shop, Vars.currentPanelName);
		Assert.Equal(2, Shop.menuNum);
		Assert.True(Shown(Shop) && Shown(Shop.heartPanel.transform));
	}

	[Fact]
	public void TheHeartClockCountsDownGivesHeartsBackAndShowsFullOrTheHeartsAboveIt()
	{
		World.Load("Main");
		UILabel time = World.Find<Panel_UI>().heartTime;
		Vars.maxHeart = 5;
		Vars.myHeart = 3;
		Vars.lastHeartChargeTime = Menu.curTimeToInt() - 130;
		World.Do("wait 1.1");
		// About 131 s have passed. The regex accepts any remaining time from 7:30 to 7:59, so
		// small timing drift still passes.
		Assert.Matches("^7:[345]\\d$", time.text);
		// Moving the last charge back one full period completes one period on the next tick.
		// Hearts go from 3 to 4 and the leftover time is kept, so the clock shows the same range
		// again.
		Vars.lastHeartChargeTime -= Vars.chargeTime;
		World.Do("wait 2.1");
		Assert.Equal(4, Vars.myHeart);
		Assert.Matches("^7:[345]\\d$", time.text);
		Vars.myHeart = 5;
		World.Do("wait 1.1");
		Assert.Equal("FULL", time.text);
		Vars.myHeart = 6;
		// Above the cap the label shows how many hearts are over the cap instead of a time: 6 - 5
		// gives "+1".
		Vars.lastHeartChargeTime = 0;
		World.Do("wait 2.1");
		Assert.Equal("+1", time.text);
		Assert.Equal(6, Vars.myHeart);
	}

	[Fact]
	public void TheRouletteSpinsStopsSavesItsPrizeAndOffersNoSecondSpinThatDay()
	{
		// A dailyEvent of 0 means there has been no spin today, which turns on the side menu's
		// roulette flag and new badge.
		Vars.dailyEvent = 0;
		World.Load("Main");
		Assert.True(Side.isRoullet && Side.newImg.activeSelf);
		World.SideMenu("roulette");
		// The first click starts the wheel and the second stops it. The 4 s wait lets it settle
		// before the prize is read.
		World.Do("wait 1", "click Panel_Roulette btnClick spinBtn", "wait 2", "click Panel_Roulette btnClick spinBtn", "wait 4");
		Panel_Roulette ro = World.Find<Panel_Roulette>();
		Assert.InRange(Vars.dailyEvent, 1, 8);
		Assert.Equal(Vars.dailyEvent, PlayerPrefs.GetInt("dailyEvent"));
		Assert.True(ro.result.activeSelf && Vars.isBtnEnabled);
		Assert.False(ro.spinBtn.activeSelf || Side.isRoullet);
		// Once a prize is saved the same day, another spin is refused. A reload keeps the button
		// hidden because the non-zero dailyEvent is read back.
		World.Refused("click Panel_Roulette btnClick spinBtn");
		World.Load("Main");
		Assert.False(World.Find<Panel_Roulette>().spinBtn.activeSelf);
	}

	[Fact]
	public void SkullsBuyBombLevelsAndTooFewOpenThePopupThatLeadsToTheSkullTab()
	{
		Vars.bombLevel = 0;
		// Three skulls pay for exactly the first two levels, leaving 0. The cost label then shows
		// 5, which cannot be paid, so the popup leads to shop tab 4.
		Vars.mySkull = 3;
		World.Load("Main");
		World.SideMenu("bomb");
		World.Do("wait 1", "click Panel_Bomb bombLevelUp", "click Panel_Bomb bombLevelUp");
		Assert.Equal(2, PlayerPrefs.GetInt("bombLevel"));
		Assert.Equal(0, Vars.mySkull);
		Assert.Equal("5", World.Find<Panel_Bomb>().cost.text);
		World.Do("click Panel_Bomb bombLevelUp", "wait 0.5");
		Assert.Equal(2, Vars.bombLevel);
		Assert.Equal("bubble_skull_big", NotEnough.img.spriteName);
		World.Do("click Panel_notEnough close", "wait 1.5");
		Assert.Equal(4, Shop.menuNum);
		Assert.Equal(PanelName.Shop, Vars.currentPanelName);
	}

	[Fact]
	public void ShopTabsUnpaidBillingFailsAndRubiesBuyHeartsAndSkulls()
	{
		Vars.myRuby = 300;
		World.Load("Main");
		// buy_3 bills real money and fails here, leaving rubies untouched. Escape closes the
		// failure panel before the next tab is opened.
		World.Do("click Panel_UI buyRuby", "wait 1", "click Panel_Shop buyRuby buy_3", "wait 0.5");
		Assert.True(Shop.isBuyFailed && Shown(Shop.failedPanel.transform) && Shown(Shop.rubyPanel.transform));
		World.Do("key Escape", "click Panel_Shop btnClick btn_3", "click Panel_Shop buyItem buy_2", "wait 0.5");
		Assert.True(Shop.isBuyFailed && Shown(Shop.itemPanel.transform));
		Assert.Equal(300, Vars.myRuby);
		Vars.maxHeart = 5;
		Vars.myHeart = 1;
		Vars.lastHeartChargeTime = Menu.curTimeToInt();
		World.Do("key Escape", "click Panel_Shop btnClick btn_2", "wait 1", "click Panel_Shop fillHeart", "click Panel_Shop buyMaxHeart");
		// Filling hearts and raising the cap cost 260 of the 300 rubies together. The new cap of 6
		// is saved.
		Assert.Equal(new[] { 40, 5, 6 }, new[] { Vars.myRuby, Vars.myHeart, PlayerPrefs.GetInt("maxHeart") });
		Vars.mySkull = 0;
		World.Do("click Panel_Shop btnClick btn_4", "click Panel_Shop buySkull buy_2");
		// buy_2 trades 20 rubies for 4 skulls. buy_6 then costs more than the 20 left, so the ruby
		// popup appears and nothing is charged.
		Assert.Equal(new[] { 20, 4 }, new[] { Vars.myRuby, Vars.mySkull });
		Assert.True(Shop.isBuyComplete);
		World.Do("key Escape", "click Panel_Shop buySkull buy_6", "wait 0.5");
		Assert.Equal(20, Vars.myRuby);
		Assert.True(Shown(NotEnough));
		Assert.Equal("bubble_rubyl_big", NotEnough.img.spriteName);
		// buyMaxHeart raised the shared cap, so it is put back to 5 for later tests.
		Vars.maxHeart = 5;
	}

	[Fact]
	public void QuestsShowTheirStagesStarsPayTheirRewardOnceAndOpenTheirStages()
	{
		// This writes questCount + 1 zero flags, each followed by a comma, so no quest counts as
		// paid. After a claim, quest 1's flag at position 1 becomes 1.
		PlayerPrefs.SetString("completeData", string.Concat(Enumerable.Repeat("0,", QuestData.questCount + 1)));
		// Stages 2, 4 and 6 make up quest_1, and all three get 3 stars so its reward can be
		// claimed.
		SaveStars(2, 3, 4, 3, 6, 3);
		Vars.clearStage = 6;
		OpenQuests();
		QuestList q = GameObject.Find("quest_1").GetComponent<QuestList>();
		Assert.Equal(new[] { "Lv.2", "quest_2" }, new[] { q.stageTxt_1.text, q.img_1.spriteName });
		Assert.True(Side.isQuest);
		int guide = Vars.myItem_0;
		World.Do("click quest_1 getReward rewardImg");
		// The second claim must be refused, so item 0 rises by exactly one.
		World.Refused("click quest_1 getReward rewardImg");
		Assert.Equal(guide + 1, PlayerPrefs.GetInt("myItem_0"));
		Assert.StartsWith("0,1,", PlayerPrefs.GetString("completeData"));
		// img_3 is the quest's third stage, 6. Tapping it selects that stage and opens its stage
		// panel.
		World.Do("click quest_1 goStage img_3", "wait 1");
		Assert.Equal(6, Vars.stage);
		Assert.Equal(PanelName.Stage, Vars.currentPanelName);
	}

	[Fact]
	public void UnlockedAchievementsAreListedAndEachRewardIsClaimedOnce()
	{
		// The list is comma separated with a trailing comma. Claiming one entry removes it from
		// the list, from the grid and from the saved string.
		Vars.achievementComplete = "ACHIEVEMENT_ID_10,ACHIEVEMENT_ID_19,";
		World.Load("Main");
		Assert.True(Side.isReward);
		World.SideMenu("reward");
		World.Do("wait 1");
		Transform grid = World.Find<Panel_Reward>().parent.transform;
		// ID_10 is listed as x3 and pays 3 rubies. ID_19 is listed as x1 and pays one of item 2.
		Assert.Equal(new[] { "x3", "x1" }, grid.Cast<Transform>().Select(r => r.FindChild("count").GetComponent<UILabel>().text));
		int ruby = Vars.myRuby, fire = Vars.myItem_2;
		World.Do("click Panel_Reward getItem ACHIEVEMENT_ID_10");
		Assert.Equal(ruby + 3, Vars.myRuby);
		Assert.Null(GameObject.Find("ACHIEVEMENT_ID_10"));
		Assert.Equal("ACHIEVEMENT_ID_19,", PlayerPrefs.GetString("achievementComplete"));
		World.Do("click Panel_Reward getItem ACHIEVEMENT_ID_19");
		Assert.Equal(new[] { ruby + 3, fire + 1 }, new[] { Vars.myRuby, Vars.myItem_2 });
		Assert.Empty(grid.Cast<Transform>());
		// With no unclaimed achievements left, the side menu's reward flag goes off.
		Assert.False(Side.isReward);
	}

	[Fact]
	public void LeaderboardPlayersStandAtTheirStagesAndAnIconListsThem()
	{
		// Two peers have score 120 and one has 131, so a single icon should stand for the two and
		// show a count of 2.
		World.Do("peer score LEADERBOARD_ID_STAGE p000120 Ann 120", "peer score LEADERBOARD_ID_STAGE p000121 Ben 120",
			"peer score LEADERBOARD_ID_STAGE p000122 Cy 131");
		Vars.clearStage = 3;
		// The stage board as the game loads it at sign-in, now holding the other devices' scores.
		SA_Singleton<GooglePlayManager>.instance.LoadLeaderBoard("LEADERBOARD_ID_STAGE");
		World.Load("Main");
		GameObject icon = GameObject.Find("Friend_120");
		Assert.NotNull(GameObject.Find("Friend_131"));
		// A score of n puts the player at stage n + 1, so score 120 sits at stage 121's icon
		// position and the list reads "LEVEL 121".
		Assert.Equal(Menu.getIconPosition(121), icon.transform.localPosition);
		Assert.Equal("2", icon.GetComponent<FriendIcon>().countTxt.text);
		World.Do("click Friend_120 viewFriendList");
		FriendBigList list = World.Find<FriendBigList>();
		Assert.Equal("LEVEL 121", list.stageTxt.text);
		Assert.Equal(new[] { "Ann", "Ben" }, list.scroll.transform.Cast<Transform>().Select(t => t.GetComponent<FriendIcon>().nameTxt.text).OrderBy(n => n));
	}

	[Fact]
	public void OptionsSaveMusicAndSoundOpenHelpMoreGamesAndSaveAndRefuseTestMode()
	{
		PlayerPrefs.SetInt("bgm", 1);
		PlayerPrefs.SetInt("snd", 1);
		World.Load("Main");
		Panel_UI_Bottom o = World.Find<Panel_UI_Bottom>();
		// btn_1 and btn_2 toggle music and sound off, which is saved as 0. btn_6 must leave
		// Vars.test false.
		World.Do("click Panel_UI_Bottom openOption optionBtn", "wait 0.3", "click Panel_UI_Bottom menuClick btn_1",
			"click Panel_UI_Bottom menuClick btn_2", "click Panel_UI_Bottom menuClick btn_6");
		Assert.Equal(new[] { 0, 0 }, new[] { PlayerPrefs.GetInt("bgm"), PlayerPrefs.GetInt("snd") });
		Assert.True(o.bgmBtn.activeSelf && o.sndBtn.activeSelf);
		Assert.False(Vars.test);
		// Pressing btn_1 and btn_2 again turns both back on, and btn_3 opens help as the Info
		// panel.
		World.Do("click Panel_UI_Bottom menuClick btn_1", "click Panel_UI_Bottom menuClick btn_2", "click Panel_UI_Bottom menuClick btn_3", "wait 1");
		Assert.Equal(new[] { 1, 1 }, new[] { Vars.bgm, Vars.snd });
		Assert.Equal(PanelName.Info, Vars.currentPanelName);
		Assert.True(Shown(World.Find<Panel_Help>()));
		World.Do("key Escape", "wait 1", "click Panel_UI_Bottom openOption optionBtn", "wait 0.3",
			"click Panel_UI_Bottom menuClick btn_4", "click Panel_UI_Bottom menuClick btn_5");
		Assert.Equal(PanelName.Map, Vars.currentPanelName);
		Assert.StartsWith("https://play.google.com/store/apps/dev", Application.openedURLs.Last());
		Assert.True(Shown(Menu.saveDataPanel.transform));
		World.Do("key Escape");
		Assert.False(Shown(Menu.saveDataPanel.transform));
	}

	[Fact]
	public void EscapeOpensAndClosesTheExitPopupAndTheSideMenuShowsItsNewBadge()
	{
		Vars.dailyEvent = 0;
		World.Load("Main");
		Assert.True(Side.newImg.activeSelf);
		// Escape acts in layers: the first press closes the open side menu, the next opens the
		// exit popup, and the one after that closes it.
		World.Do("click Panel_UI_Side openMenu");
		Assert.True(Side.menu_in);
		World.Do("key Escape");
		Assert.False(Side.menu_in);
		Panel_Exit exit = World.Find<Panel_Exit>();
		World.Do("key Escape");
		Assert.True(Shown(exit));
		World.Do("key Escape", "wait 0.5");
		Assert.False(Shown(exit));
		Application.quitRequested = false;
		World.Do("key Escape", "wait 0.3", "click Panel_Exit exit");
		Assert.True(Application.quitRequested);
		// quitRequested is shared static state, so it is cleared before other tests run.
		Application.quitRequested = false;
	}

	// ---- the rules ----

	[Fact]
	public void HeartsRechargeByWholePeriodsKeepingTheRestAndStopAtTheCapKeepingHeartsAboveIt()
	{
		World.Load("Main");
		MenuManager m = Menu;
		int now = m.curTimeToInt();
		Vars.maxHeart = 5;
		Vars.myHeart = 1;
		// Two full periods plus 100 s give 2 hearts (1 to 3). The last charge time moves forward
		// by exactly two periods to now - 100, keeping the partial period.
		Vars.lastHeartChargeTime = now - 2 * Vars.chargeTime - 100;
		m.getChargeHeartCount();
		Assert.Equal(new[] { 3, now - 100 }, new[] { Vars.myHeart, Vars.lastHeartChargeTime });
		Vars.myHeart = 2;
		Vars.lastHeartChargeTime = now - 10 * Vars.chargeTime;
		m.getChargeHeartCount();
		// Ten periods would overshoot the cap, so hearts stop at 5 and the charge time is reset to
		// 0.
		Assert.Equal(new[] { 5, 0 }, new[] { Vars.myHeart, Vars.lastHeartChargeTime });
		Vars.myHeart = 7;
		m.getChargeHeartCount();
		// At 7 hearts, above the cap of 5, recharging changes nothing, and the fill text shows the
		// excess: 7 - 5 gives "+2".
		Assert.Equal(new[] { 7, 0 }, new[] { Vars.myHeart, Vars.lastHeartChargeTime });
		Assert.Equal("+2", m.getFillTime());
	}

	[Fact]
	public void TheRouletteGivesThePrizeOfThe45DegreeSliceTheWheelStopsIn()
	{
		// Gains of items 0-3, rubies and hearts for prizes 1 (jackpot) to 8.
		string[] gains = { "1,1,1,1,0,0", "1,0,0,0,0,0", "0,1,0,0,0,0", "0,0,1,0,0,0", "0,0,0,1,0,0", "0,0,0,0,1,0", "0,0,0,0,0,1", "0,0,0,0,5,0" };
		HashSet<int> seen = new HashSet<int>();
		for (int k = 0; k < 8; k++)
		{
			// A new day's spin each time.
			Vars.dailyEvent = 0;
			World.Load("Main");
			World.SideMenu("roulette");
			Panel_Roulette ro = World.Find<Panel_Roulette>();
			Vars.maxHeart = Vars.myHeart = 5;
			// Hearts at the cap with no charge running mean the clock adds nothing, so any heart
			// change comes from the prize.
			Vars.lastHeartChargeTime = 0;
			int[] before = { Vars.myItem_0, Vars.myItem_1, Vars.myItem_2, Vars.myItem_3, Vars.myRuby, Vars.myHeart };
			World.Do("wait 1", "click Panel_Roulette btnClick spinBtn", "wait 2");
			// Setting the angle between the start and stop clicks picks the slice. For example, k
			// = 3 sets 135°, and 135 / 45 + 1 gives prize 4.
			ro.spinPanel.transform.localEulerAngles = new Vector3(0, 0, k * 45);
			World.Do("click Panel_Roulette btnClick spinBtn", "wait 3");
			// The prize is read from the wheel's final angle, so the check holds even if the wheel
			// turns after being stopped.
			int prize = (int)(ro.spinPanel.transform.localEulerAngles.z / 45) + 1;
			int[] after = { Vars.myItem_0, Vars.myItem_1, Vars.myItem_2, Vars.myItem_3, Vars.myRuby, Vars.myHeart };
			Assert.Equal(prize, Vars.dailyEvent);
			Assert.Equal(gains[prize - 1], string.Join(",", after.Select((a, i) => a - before[i])));
			seen.Add(prize);
		}
		// Eight distinct prizes show that every slice was reached and checked against its row of
		// gains.
		Assert.Equal(8, seen.Count);
	}

	[Fact]
	public void BombLevelsCostTheirTableSkullsAndEveryFifthLevelOpensABombSlot()
	{
		World.Load("Main");
		World.SideMenu("bomb");
		World.Do("wait 1");
		Panel_Bomb bomb = World.Find<Panel_Bomb>();
		// Each pair is a starting level and its cost. One skull short must leave the level
		// unchanged, and the exact cost must raise the level and leave 0 skulls.
		int[] lc = { 0, 1, 4, 10, 9, 17, 19, 45, 24, 50 };
		for (int i = 0; i < lc.Length; i += 2)
		{
			Vars.bombLevel = lc[i];
			Vars.mySkull = lc[i + 1] - 1;
			World.Do("click Panel_Bomb bombLevelUp");
			Assert.Equal(lc[i], Vars.bombLevel);
			Vars.mySkull = lc[i + 1];
			World.Do("click Panel_Bomb bombLevelUp");
			Assert.Equal(new[] { lc[i] + 1, 0 }, new[] { Vars.bombLevel, Vars.mySkull });
			// The bomb slot is (level + 1) / 5 and its sprite number is that plus one. For
			// example, going from level 4 to 5 sets bombImg[1] to "bomb_2", and going from 24 to
			// 25 sets bombImg[5] to "bomb_6".
			Assert.Equal("bomb_" + ((lc[i] + 1) / 5 + 1), bomb.bombImg[(lc[i] + 1) / 5].spriteName);
		}
		// After the loop's last step to level 25, the cost label is off.
		Assert.False(bomb.cost.enabled);
	}

	[Fact]
	public void AQuestPaysOnlyWhenAllThreeStagesHaveThreeStarsAndStaysPaidAfterAReload()
	{
		PlayerPrefs.SetString("completeData", string.Concat(Enumerable.Repeat("0,", QuestData.questCount + 1)));
		// quest_3 needs stages 17, 20 and 23. Stage 23 has only 2 stars, so the claim must be
		// refused.
		SaveStars(17, 3, 20, 3, 23, 2);
		OpenQuests();
		int ruby = Vars.myRuby;
		World.Refused("click quest_3 getReward rewardImg");
		Assert.Equal(ruby, Vars.myRuby);
		SaveStars(23, 3);
		OpenQuests();
		World.Do("click quest_3 getReward rewardImg");
		Assert.Equal(ruby + 1, Vars.myRuby);
		// After another reload, the saved paid flag still refuses a second claim, so the ruby
		// count stays at one more than at the start.
		OpenQuests();
		World.Refused("click quest_3 getReward rewardImg");
		Assert.Equal(ruby + 1, Vars.myRuby);
	}

	[Fact]
	public void ChangingMenuToThePanelAlreadyShownDoesNothing()
	{
		Vars.clearStage = 0;
		World.Load("Main");
		World.Do("touch 404 170", "wait 1");
		Panel_selectStage st = World.Find<Panel_selectStage>();
		// Engine.Run advances time so a panel change could play out. The stage panel must stay at
		// the origin when changed to itself, and leave it only for Map.
		Menu.changeMenu(PanelName.Stage);
		Engine.Run(0.4f);
		Assert.True(Shown(st));
		Menu.changeMenu(PanelName.Map);
		Engine.Run(0.4f);
		Assert.False(Shown(st));
	}
}
