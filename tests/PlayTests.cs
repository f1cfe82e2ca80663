/*
 * Plays levels through the GamePlay scene and checks board rules, scoring, items, bombs, timers
 * and the win, lose and continue panels. Define writes a level into Levels' static fields by
 * turning each row character into a cell value through Levels' private cellValue. It counts
 * non-empty cells and cells of value 15 as it goes. Start or Level then loads the scene and waits
 * past the popup. Shoot sets the cannon's colour, touches and waits for the shot to settle. The
 * tests read cells through BubbleGrid.Get(row, column), along with mission counters and panel
 * positions.
 */
using System.Reflection;
using UnityEngine;
using Xunit;

/// <summary>
/// Playing a level through the host's GamePlay scene, then the rules that play rests on.
/// Most tests give the level a board of their own through Levels' fields, as the data file would.
/// </summary>
public class PlayTests
{
	/// <summary>
	/// The method is private, so it is found by reflection once. If it were renamed, cell would be
	/// null and every Define would fail.
	/// </summary>
	static readonly MethodInfo cell = typeof(Levels).GetMethod("cellValue", BindingFlags.NonPublic | BindingFlags.Static);
	/// <summary>
	/// Rows of touching circles of radius r are packed √3 · r apart, which is how far the ceiling
	/// moves for one row.
	/// </summary>
	static readonly float rowHeight = Mathf.Sqrt(3) * GameConfig.radius;

	// The world's first start loads the saved values, so it comes before a test sets its own.
	public PlayTests()
	{
		// xUnit builds a new instance for each test, and a zero screenWid means the world has not
		// started yet, so Title loads only once.
		if (Vars.screenWid == 0) World.Load("Title");
	}

	/// <summary>
	/// Sets the level as Levels.Load would from a header "stage mode limit mission" and rows in the
	/// data file's characters, with stars at 100, 200 and 300.
	/// </summary>
	static void Define(string head, params string[] rows)
	{
		string[] h = head.Split(' ');
		Vars.stage = int.Parse(h[0]);
		// The header "2 NONE 10 BUBBLE" gives stage 2 and mission ["NONE",10,"BUBBLE"].
		Levels.mission = "[\"" + h[1] + "\"," + h[2] + ",\"" + h[3] + "\"]";
		Levels.star = "[100,200,300]";
		// A fresh array clears any earlier level's cells, and cells past the end of a short row
		// stay 0.
		Levels.bubbles = new int[GameConfig.rows, GameConfig.cols];
		Levels.totalLine = rows.Length;
		Levels.bubbleCount = Levels.ladybugCount = 0;
		for (int r = 0; r < rows.Length; r++)
			for (int c = 0; c < rows[r].Length; c++)
			{
				int v = (int)cell.Invoke(null, new object[] { rows[r][c] });
				Levels.bubbles[r, c] = v;
				if (v != 0) Levels.bubbleCount++;
				if (v == 15) Levels.ladybugCount++;
			}
	}

	/// <summary>Loads GamePlay and waits out the mission popup (play starts 4.1 s in).</summary>
	static GameManager Start()
	{
		World.Load("GamePlay");
		World.Do("wait 3.2");
		return World.Find<GameManager>();
	}

	static GameManager Level(string head, params string[] rows)
	{
		Define(head, rows);
		return Start();
	}

	static BubbleGrid Grid(GameManager g) { return g.GetComponent<BubbleGrid>(); }

	// A touch at screen (389, 900) fires almost straight up, a little to the right of x 0.
	static void Shoot(GameManager g, int colour, string touch = "touch 389 900")
	{
		// Setting the colour makes the shot independent of the random next bubble. The 2.5 s wait
		// lets it land and any pops resolve.
		g.shooter.setImg(colour);
		World.Do(touch, "wait 2.5");
	}

	[Fact]
	public void AStageStartsWithItsBubblesItsMissionPopupAndItsTutorial()
	{
		Vars.stage = 3;
		// This uses stage 3's real data, so the bubble count comes from the data file and not from
		// Define.
		Singleton<Levels>.Instance.Load();
		World.Load("GamePlay");
		GameManager g = World.Find<GameManager>();
		Panel_showMode popup = World.Find<Panel_showMode>();
		int limit = g.mission.limitCount;
		Assert.Equal(Levels.bubbleCount, Grid(g).InvalidBubbleCount);
		Assert.Equal("MOVE : " + limit, popup.smallMission_1_Txt.text);
		// The first touch only shows the tutorial and spends no move. After popupOut, the same
		// touch fires and the limit drops by one.
		World.Do("wait 3.5", "touch 389 900", "wait 2");
		Assert.True(popup.tutoObj.activeSelf);
		Assert.Equal("tuto_2_1", popup.tutoImg_1.spriteName);
		Assert.Equal(limit, g.mission.limitCount);
		World.Do("click Panel_showMode popupOut", "wait 1", "touch 389 900", "wait 2");
		Assert.Equal(limit - 1, g.mission.limitCount);
	}

	[Fact]
	public void ATouchAimsTheCannonAndTheShotBouncesOffTheWallIntoAHexCell()
	{
		// A touch to the right aims the first aim point right of x 0, so the shot bounces off the
		// wall and lands in row 1, column 7.
		GameManager g = Level("2 NONE 10 BUBBLE", "33333333333");
		Bubble.Type next = g.next.type;
		Shoot(g, 2, "touch 684 450");
		Assert.True(g.cannon.points[0].transform.localPosition.x > 0);
		Assert.Equal(Bubble.Type.Color2, Grid(g).Get(1, 7).type);
		Assert.Equal(next, g.shooter.type);
		next = g.next.type;
		World.Do("click GameManager changeNext");
		Assert.Equal(next, g.shooter.type);
		Assert.Equal(Bubble.Type.Color3, g.next.type);
	}

	[Fact]
	public void ThreeOfAColourPopWhatHungFromThemFallsStarsLightAndTheCeilingDrops()
	{
		// The shot joins the 1s at (0,5) and (1,4) into three. They pop, and the 2 at (2,4) that
		// hung from them falls. The score of 400 passes the top star at 300.
		GameManager g = Level("2 NONE 2 BUBBLE", "33333133333", "....1.....", "....2......");
		Shoot(g, 1);
		Assert.Null(Grid(g).Get(0, 5));
		Assert.Null(Grid(g).Get(1, 4));
		Assert.Null(Grid(g).Get(2, 4));
		Assert.Equal(400, g.mission.score);
		Assert.Equal("star_3_fill", g.mission.star_3.spriteName);
		float ceiling = g.rect.transform.localPosition.y;
		Shoot(g, 2);
		Assert.Equal(ceiling - rowHeight, g.rect.transform.localPosition.y, 2);
	}

	[Fact]
	public void AThunderBubbleClearsItsRowOfSkullLadybugAndRockCracksIceAndABombAtZeroOffersAContinue()
	{
		Vars.clearStage = 0;
		Vars.myRuby = 20;
		Define("2 NONE 10 BUBBLE", "3333333333", "SLAKT.....");
		// The extra cell is placed directly because it has no row character.
		Levels.bubbles[0, 10] = 1023;
		GameManager g = Start();
		BubbleGrid grid = Grid(g);
		Shoot(g, 2);
		Assert.Equal(1, g.mission.getSkullCount);
		Assert.Equal(1, g.mission.bugCount);
		Assert.Null(grid.Get(1, 0));
		Assert.Null(grid.Get(1, 1));
		Assert.Null(grid.Get(1, 3));
		Assert.Null(grid.Get(1, 4));
		Assert.False(grid.Get(1, 2).isIce);
		Assert.Equal(2000 + 3000 + 300 + 100, g.mission.score);
		Shoot(g, 2);
		// The second shot brings the continue offer of type 3, and accepting it spends 10 of the
		// 20 rubies and resumes play.
		Assert.Equal(3, g.continueType);
		Assert.Equal(0f, g.continuePanel.transform.localPosition.x);
		Assert.Equal("bomb_bubble_1", g.continuePanel.img.spriteName);
		World.Do("click Panel_Continue yes", "wait 1");
		Assert.Equal(10, Vars.myRuby);
		Assert.False(g.gameEnd);
		Assert.Equal(0, g.continueType);
	}

	[Fact]
	public void ItemsComeFromStockCancelWithARefundAndAreBoughtWithRubies()
	{
		Vars.myItem_1 = 1;
		Vars.myItem_2 = Vars.myItem_3 = 0;
		Vars.myRuby = 15;
		GameManager g = Level("2 NONE 10 BUBBLE", "12121212121");
		g.shooter.setImg(1);
		// Using item 1 takes it from stock and loads RAIN. Escape cancels it, restores Color1 and
		// refunds the item.
		World.Do("click Panel_GameUI useItem itemBtn_1");
		Assert.Equal(Bubble.Type.RAIN, g.shooter.type);
		Assert.Equal(0, Vars.myItem_1);
		World.Do("key Escape");
		Assert.Equal(Bubble.Type.Color1, g.shooter.type);
		Assert.Equal(1, Vars.myItem_1);
		World.Do("click Panel_GameUI useItem itemBtn_3", "click Panel_BuyItem buyItem");
		// With no item 3 in stock, buying one costs 11 rubies (15 to 4). Item 2 then needs more
		// than the 4 left, so the not-enough panel opens.
		Assert.Equal(4, Vars.myRuby);
		Assert.Equal(1, Vars.myItem_3);
		World.Do("wait 0.5", "click Panel_GameUI useItem itemBtn_2", "click Panel_BuyItem buyItem");
		Assert.Equal(4, Vars.myRuby);
		Assert.Equal(0, Vars.myItem_2);
		Assert.Equal(0f, g.notEnoughPanel.transform.localPosition.x);
	}

	[Fact]
	public void EachShotFillsTheBombGaugeAndAFullOneGivesABombOfTheBombLevel()
	{
		Vars.bombLevel = 12;
		GameManager g = Level("2 NONE 10 BUBBLE", "12121212121");
		// Twenty-eight direct shoot calls plus one real shot fill 29 of 30 gauge steps. The next
		// shot completes it, and bomb level 12 gives 12 / 5 + 1 = 3, so the next bubble is BOMB_3.
		for (int i = 0; i < 28; i++) g.gameUI.shoot();
		World.Do("touch 389 900", "wait 2.5");
		Assert.Equal(29 / 30f, g.gameUI.bombGuage.fillAmount, 3);
		World.Do("touch 300 900", "wait 2.5");
		Assert.Equal(Bubble.Type.BOMB_3, g.next.type);
		World.Do("touch 460 900", "wait 2.5");
		Assert.True(g.shooter.isCatBoom);
		World.Do("touch 389 900", "wait 2.5");
		// Firing the bomb empties the gauge, and the following shot counts as step 1 of 30.
		Assert.Equal(1 / 30f, g.gameUI.bombGuage.fillAmount, 3);
	}

	[Fact]
	public void TheTimerWarnsAtTenSecondsAndEndsInTheContinueOffer()
	{
		// An 11 s limit reads 10 s after about a second. When it runs out, the continue offer of
		// type 2 opens.
		GameManager g = Level("2 TIMER 11 BUBBLE", "12121212121");
		World.Do("wait 1.1");
		Assert.Equal("10s", g.mission.timEffect.GetComponent<UISprite>().spriteName);
		World.Do("wait 10");
		Assert.Equal(2, g.continueType);
		Assert.Equal(0f, g.continuePanel.transform.localPosition.x);
		Assert.Equal("mode_1", g.continuePanel.img.spriteName);
	}

	[Fact]
	public void AWinPaysLeftoverMovesShowsScoreAndStarsAndSavesThemForTheMap()
	{
		Vars.clearStage = 1;
		Vars.star[2] = Vars.score[2] = 0;
		GameManager g = Level("2 SHOOT 3 BUBBLE", "....11.....");
		// One move clears the board. The two unused moves pay 1000 each on top of the 300 from the
		// pop.
		Shoot(g, 1, "touch 374 900");
		// A tap above the cannon once the level is won fires nothing.
		World.Do("touch 389 900", "wait 8");
		Assert.False(g.isFire);
		Panel_Win win = World.Find<Panel_Win>();
		Assert.Equal(0f, win.transform.localPosition.y);
		Assert.Equal(300 + 2 * 1000, g.mission.score);
		Assert.Equal(string.Format("{0:N0}", g.mission.score), win.scoreTxt.text);
		Assert.True(win.star_3.enabled);
		// Winning stage 2 saves clearStage 2 and 3 stars at position 2, which the map then shows
		// for stage 2's button.
		Assert.Equal(2, PlayerPrefs.GetInt("clearStage"));
		Assert.Equal("3", PlayerPrefs.GetString("getStar").Split(',')[2]);
		World.Do("click Panel_Win nextStage", "wait 2");
		Assert.Equal(3, Vars.stage);
		Assert.Equal("board_2", GameObject.Find("stageBtn_2").GetComponent<StageBtn>().bg.spriteName);
		Assert.False(GameObject.Find("stageBtn_3").GetComponent<StageBtn>().lockImg.enabled);
	}

	[Fact]
	public void TooFewRubiesOfferTheContinueAgainAndDecliningItLeadsToTheLosePanelAndRetry()
	{
		Vars.myRuby = 5;
		// Five rubies are too few for the continue that cost 10 above, so accepting opens the
		// not-enough panel, and cancel returns to the offer.
		GameManager g = Level("2 SHOOT 1 BUBBLE", "12121212121");
		Shoot(g, 3);
		World.Do("click Panel_Continue yes", "wait 1");
		Assert.Equal(0f, g.notEnoughPanel.transform.localPosition.x);
		World.Do("click Panel_notEnough cancel", "wait 1");
		Assert.Equal(0f, g.continuePanel.transform.localPosition.x);
		World.Do("click Panel_Continue no", "wait 3");
		Assert.Equal(0f, World.Find<Panel_Lose>().transform.localPosition.y);
		World.Do("click Panel_Lose gotoMain", "wait 2");
		Assert.Equal("Main", Application.loadedLevelName);
		// Going to the map from the lose panel keeps stage 2 selected.
		Assert.Equal(2, Vars.stage);
	}

	[Fact]
	public void EscapePausesOptionsAndTheShopOpenInGameAndStageFifteenAsksForAReview()
	{
		// playCount 0 and an unset review flag, together with stage 15, make leaving the level
		// show the review panel.
		Vars.playCount = 0;
		Vars.myItem_0 = 0;
		PlayerPrefs.SetInt("review", 0);
		GameManager g = Level("15 NONE 10 BUBBLE", "12121212121");
		World.Do("key Escape");
		Assert.Equal(0f, g.exitPanel.transform.localPosition.x);
		World.Do("key Escape", "wait 0.5");
		// Hidden panels here are parked at x -3000 rather than disabled.
		Assert.Equal(-3000f, g.exitPanel.transform.localPosition.x);
		World.Do("click Panel_UI_Bottom openOption optionBtn");
		Assert.True(g.isOption);
		World.Do("key Escape");
		Assert.False(g.isOption);
		World.Do("click Panel_GameUI useItem itemBtn_0", "click Panel_BuyItem buyRuby", "wait 1");
		Assert.Equal(0f, g.shop.transform.localPosition.x);
		World.Do("click Panel_Shop close", "wait 1");
		Assert.Equal(0f, g.gameUI.transform.localPosition.x);
		World.Do("key Escape", "wait 0.3", "key Escape", "wait 0.3", "click GameManager exitLevel");
		Assert.Equal(0f, g.reviewPanel.transform.localPosition.y);
		World.Do("click Panel_Review close", "wait 1");
		Assert.Equal("Main", Application.loadedLevelName);
	}

	[Fact]
	public void TwoOfAColourStayAndTheShotParksBesideThem()
	{
		GameManager g = Level("2 NONE 10 BUBBLE", "33333333333", "....1.....");
		Shoot(g, 1);
		// Two 1s are fewer than three, so the shot parks next to (1,4) and nothing scores.
		Assert.Equal(Bubble.Type.Color1, Grid(g).Get(1, 4).type);
		Assert.Equal(Bubble.Type.Color1, Grid(g).Get(1, 5).type);
		Assert.Equal(0, g.mission.score);
	}

	[Fact]
	public void AShotDeepInATakenCellStepsBackUntilItsCellIsFree()
	{
		// This shot stops below and right of (3,1)'s centre, and half a step back is still in (3,1).
		GameManager g = Level("2 NONE 10 BUBBLE", "33333333333", "3333", "333", "33");
		Shoot(g, 2, "touch 300 345.38");
		Assert.Equal(Bubble.Type.Color3, Grid(g).Get(3, 1).type);
		Assert.Equal(Bubble.Type.Color2, Grid(g).Get(4, 2).type);
	}

	[Theory]
	[InlineData('1', true)]
	[InlineData('<', false)]
	public void AFireballBurnsThroughBubblesButAThornStopsIt(char below, bool burns)
	{
		Vars.myItem_2 = 1;
		GameManager g = Level("2 NONE 10 BUBBLE", "33333333333", "...." + below);
		World.Do("click Panel_GameUI useItem itemBtn_2", "touch 389 900", "wait 2.5");
		// A fireball burns (1,4) and (0,5) for 200 points, but a thorn at (1,4) stops it with
		// nothing cleared.
		Assert.Equal(burns, Grid(g).Get(1, 4) == null);
		Assert.Equal(burns, Grid(g).Get(0, 5) == null);
		Assert.Equal(burns ? 200 : 0, g.mission.score);
	}

	[Theory]
	[InlineData(1, true)]
	[InlineData(2, false)]
	public void TheLastMoveWinsWhenItClearsTheBoardElseTheLimitAtZeroOffersAContinue(int colour, bool wins)
	{
		// With one move, colour 1 makes three with the two 1s and clears the board for a win.
		// Colour 2 leaves the limit at 0 and brings the continue offer of type 1.
		GameManager g = Level("2 SHOOT 1 BUBBLE", "....11.....");
		Shoot(g, colour, "touch 374 900");
		Assert.Equal(0, g.mission.limitCount);
		Assert.Equal(wins, g.isWin);
		Assert.Equal(wins ? 0 : 1, g.continueType);
	}
}
