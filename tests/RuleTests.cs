/*
 * Checks the game's rules against its own classes inside the shared World. The rules are hex-grid
 * index and position conversion, neighbour lists, chain popping and falling on a board that Board
 * builds, level counts read from Levels.txt, first-run and daily-reset saved values, and the
 * packed battle score. Several tests change static state such as Vars.stage, PlayerPrefs.path or
 * Vars.countryCode and put it back in finally blocks, so that later tests in the same run see the
 * old values.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules of the game's own code: grid, searches, level data, saved values, battle score.</summary>
public class RuleTests
{
	// ---- the hex grid (Misc) ----

	[Fact]
	public void EveryCellRoundTripsThroughItsPositionAndOddRowsAreShiftedHalfACell()
	{
		// The rect starts at -cols*radius and is cols*2*radius wide, so the grid is centred on x =
		// 0 with its top at y = 500.
		LBRect rect = new LBRect(-GameConfig.cols * GameConfig.radius, 500, GameConfig.cols * GameConfig.radius * 2, 0);
		float r = GameConfig.radius;
		// Cell (0,0) sits at startPosX, two radii below the rect's top.
		Assert.Equal(new Vector3(GameConfig.startPosX, 500 - 2 * r, 0), Misc.IndexToPosition(rect, new Index(0, 0)));
		// Row 1 is odd, so its first cell moves right by r, which is half of a cell's 2r width.
		Assert.Equal(GameConfig.startPosX + r, Misc.IndexToPosition(rect, new Index(1, 0)).x);
		for (int row = 0; row < GameConfig.rows; row++)
			for (int col = 0; col < GameConfig.cols; col++)
			{
				Index idx = new Index(row, col);
				Vector3 p = Misc.IndexToPosition(rect, idx);
				Assert.Equal(idx, Misc.PositionToIndex(rect, p));
				// A point nudged 0.4r right and down still maps back to its cell, so
				// PositionToIndex accepts points near the centre and not only the exact centre.
				Assert.Equal(idx, Misc.PositionToIndex(rect, p + new Vector3(0.4f * r, -0.4f * r, 0)));
			}
	}

	[Fact]
	public void NeighboursOfEvenAndOddRowsAreTheSixCellsOneDiameterAway()
	{
		// Even row 2 takes its upper and lower neighbours from columns col-1 and col (4, 5). Odd
		// row 3 takes them from col and col+1 (5, 6), which matches the half-cell shift of odd
		// rows. Both lists come in row order.
		Assert.Equal(new[] { (1, 4), (1, 5), (2, 4), (2, 6), (3, 4), (3, 5) }, Misc.GetNeighbours(new Index(2, 5)).Select(i => (i.row, i.col)));
		Assert.Equal(new[] { (2, 5), (2, 6), (3, 4), (3, 6), (4, 5), (4, 6) }, Misc.GetNeighbours(new Index(3, 5)).Select(i => (i.row, i.col)));
		// Both ends of each distance use the same rect, so the measured distance comes from the
		// grid spacing.
		LBRect rect = new LBRect(0, 0, 0, 0);
		// Every neighbour of an even-row cell and of an odd-row cell must lie 2r away, to three
		// decimals.
		foreach (Index idx in new[] { new Index(4, 3), new Index(5, 3) })
			foreach (Index n in Misc.GetNeighbours(idx))
				Assert.Equal(2 * GameConfig.radius, Vector3.Distance(Misc.IndexToPosition(rect, idx), Misc.IndexToPosition(rect, n)), 3);
	}

	// ---- chains, unlinked bubbles and the grid's counts, on GameManager's own board ----

	// GamePlay with only these bubbles (row, col, value as Bubble.setImg reads it) on the board.
	static GameManager Board(params (int row, int col, int value)[] cells)
	{
		// The stage is set and the levels are loaded before GamePlay starts, so the scene builds
		// from a known level whose bubbles are then removed.
		Vars.stage = 2;
		Singleton<Levels>.Instance.Load();
		World.Load("GamePlay");
		GameManager gm = World.Find<GameManager>();
		BubbleGrid grid = gm.GetComponent<BubbleGrid>();
		foreach (Transform t in gm.bubblePanel.transform)
			if (t.name.StartsWith("bubble_")) UnityEngine.Object.Destroy(t.gameObject);
		grid.Reset();
		// The rect matches the game's panel: centred on x, with its top at the rect object's local
		// y, so placed bubbles land where the game's own layout expects them.
		LBRect rect = new LBRect(-gm.rect.width / 2, gm.rect.transform.localPosition.y, gm.rect.width, 0);
		foreach (var (row, col, value) in cells)
		{
			// Each bubble is named bubble_row_col like the game's own, so the removal loop of a
			// later Board call finds it too.
			Bubble b = NGUITools.AddChild(gm.bubblePanel, gm.bubblePrefab).GetComponent<Bubble>();
			b.setImg(value);
			b.name = "bubble_" + row + "_" + col;
			b.transform.localPosition = Misc.IndexToPosition(rect, new Index(row, col));
			grid.Set(row, col, b);
		}
		// Runs one frame so that the pending destroys happen and the new bubbles start.
		Engine.Step();
		return gm;
	}

	// Colours 1 to 5 around a gap at (0,4), a thorn (31) at (1,1) that (2,2) hangs from, and a Null bubble (10) at (0,8).
	static readonly (int, int, int)[] cells = {
		(0, 0, 2), (0, 1, 2), (1, 0, 3), (0, 2, 1), (0, 3, 1), (0, 4, 1), (1, 3, 3), (2, 3, 4), (1, 1, 31), (2, 2, 5), (0, 8, 10) };

	[Fact]
	public void AParkedShotPopsItsColourChainAndWhatHungOnlyFromItFalls()
	{
		// Cells (0,2) and (0,3) are colour 1, so a colour-1 shot at the gap (0,4) makes a chain of
		// three.
		GameManager gm = Board(cells);
		BubbleGrid grid = gm.GetComponent<BubbleGrid>();
		gm.shooter.setImg(1);
		// OnChain is sent as if the shot had stopped at (0,4), with the shooter's colour already
		// set to 1.
		gm.SendMessage("OnChain", new Index(0, 4));
		// Two seconds cover the pop and fall animations.
		Engine.Run(2f);
		Func<int, int, bool> has = (row, col) => grid.Get(row, col) != null;
		// The thorn at (1,1) stays because it still touches (0,1) and (1,0).
		Assert.True(has(0, 0) && has(0, 1) && has(1, 0) && has(1, 1) && has(0, 8));
		Assert.False(has(0, 2) || has(0, 3) || has(0, 4), "the chain of colour 1");
		// (1,3) touched only popped cells. (2,2) still touches the staying thorn, yet it falls, so
		// a thorn does not hold up what hangs from it.
		Assert.False(has(1, 3) || has(2, 3) || has(2, 2), "hung from the chain or only from the thorn");
		Assert.False(gm.gameEnd);
	}

	[Fact]
	public void TheGridCountsPlainColoursOnceAndEveryBubbleButThornsAsLeftToClear()
	{
		// The unique types leave out the Null bubble (10) and the thorn (31), so the list holds
		// only Color1 to Color5.
		GameManager gm = Board(cells);
		BubbleGrid grid = gm.GetComponent<BubbleGrid>();
		Assert.Equal(new[] { Bubble.Type.Color1, Bubble.Type.Color2, Bubble.Type.Color3, Bubble.Type.Color4, Bubble.Type.Color5 }, grid.GetAllUniqueTypes().OrderBy(t => t));
		Assert.True(grid.checkMatch(Bubble.Type.Color4));
		Assert.False(grid.checkMatch(Bubble.Type.Color6));
		Assert.False(grid.checkMatch(Bubble.Type.Null));
		// Of the 11 cells only the thorn is excluded, so 10 counts, and the Null bubble counts as
		// one to clear.
		Assert.Equal(10, grid.InvalidBubbleCount);
		// Indexes off the grid return null instead of throwing.
		Assert.Null(grid.Get(-1, 0));
		Assert.Null(grid.Get(0, GameConfig.cols));
	}

	// ---- level data (Levels) ----

	[Fact]
	public void EveryLevelLoadsItsRowsLadybugsAndBubblesToClearWithoutThorns()
	{
		// Each level in the file is a '#' header line followed by its rows.
		string[] lines = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Resources", "Levels.txt")).Replace("\r", "").Split('\n');
		int stage = Vars.stage;
		try
		{
			for (int h = 0; h < lines.Length; h++)
			{
				if (!lines[h].StartsWith("#")) continue;
				// The level's rows end at an empty line or at the next header.
				string[] rows = lines.Skip(h + 1).TakeWhile(l => l.Length > 0 && l[0] != '#').ToArray();
				// The stage number is the header text after '#', up to the first space.
				Vars.stage = int.Parse(lines[h].Substring(1).Split(' ')[0]);
				Singleton<Levels>.Instance.Load();
				Assert.Equal(rows.Length, Levels.totalLine);
				Assert.Equal(rows.Sum(r => r.Count(c => c == 'L')), Levels.ladybugCount);
				// Every character other than '.' and the four in "<[>]" counts, so 'L' ladybugs
				// count both here and in ladybugCount.
				Assert.Equal(rows.Sum(r => r.Count(c => c != '.' && "<[>]".IndexOf(c) < 0)), Levels.bubbleCount);
			}
		}
		finally { Vars.stage = stage; }
	}

	// ---- saved values (LoadVars) ----

	[Fact]
	public void FirstRunGetsTheDefaultsAndANewDayResetsTheRoulette()
	{
		World.Load("Title");
		string path = PlayerPrefs.path;
		int[] star = (int[])Vars.star.Clone();
		LoadVars load = Singleton<LoadVars>.Instance;
		// A new empty prefs file in a fresh directory makes Init see a first run.
		PlayerPrefs.path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "prefs.txt");
		try
		{
			load.Init();
			string today = DateTime.Now.ToString("yyyyMMdd");
			Assert.Equal(new[] { 10, 5, 5, 0, 1, 1, 1, 1, 0, 1, 1, 0, 0 }, new[] { Vars.myRuby, Vars.myHeart, Vars.maxHeart, Vars.mySkull,
				Vars.myItem_0, Vars.myItem_1, Vars.myItem_2, Vars.myItem_3, Vars.bombLevel, Vars.bgm, Vars.snd, Vars.clearStage, Vars.dailyEvent });
			// The defaults are written to the prefs as well as set in Vars.
			Assert.Equal(10, PlayerPrefs.GetInt("myRuby"));
			Assert.Equal(today, PlayerPrefs.GetString("dailyEventDay"));
			PlayerPrefs.SetInt("dailyEvent", 3);
			// The leading comma leaves index 0 empty, so ",3,1," fills star[1] = 3 and star[2] =
			// 1.
			PlayerPrefs.SetString("getStar", ",3,1,");
			load.Init();
			Assert.Equal(3, Vars.dailyEvent);
			Assert.Equal(new[] { 3, 1 }, Vars.star.Skip(1).Take(2));
			// A saved day other than today makes Init reset dailyEvent to 0, both in Vars and in
			// the prefs, and store today's date.
			PlayerPrefs.SetString("dailyEventDay", "20000101");
			load.Init();
			Assert.Equal(0, Vars.dailyEvent);
			Assert.Equal(0, PlayerPrefs.GetInt("dailyEvent"));
			Assert.Equal(today, PlayerPrefs.GetString("dailyEventDay"));
		}
		finally
		{
			PlayerPrefs.path = path;
			// Init is run again on the original file so Vars holds that file's values again. The
			// stars are copied back separately.
			load.Init();
			star.CopyTo(Vars.star, 0);
		}
	}

	// ---- the battle score ----

	[Fact]
	public void BattlePointsArePackedAboveFiveDigitsOfCountryBitsAndDecodedByTheRankRow()
	{
		World.Load("Battle");
		string country = Vars.countryCode, path = PlayerPrefs.path;
		int point = Vars.point;
		GPLeaderBoard board = null;
		Action<GPLeaderBoard> loaded = b => board = b;
		// The handler keeps the board that the load delivers, so it can be inspected after the
		// frames run.
		GooglePlayManager.ActionLeaderboardLoaded += loaded;
		// A board of its own: the stand-in keeps the boards beside PlayerPrefs' file.
		PlayerPrefs.path = Path.Combine(Directory.CreateTempSubdirectory().FullName, "prefs.txt");
		try
		{
			Vars.countryCode = "KR";
			Vars.point = 3;
			Singleton<GPGS>.Instance.submitBattleScore();
			Singleton<GPGS>.Instance.LoadScore_Battle();
			// Lets the submit and load complete and raise the loaded event.
			Engine.Run(0.2f);
			// The 3 points sit above the low five digits, and those five digits, 19282, are the
			// country bits for KR: 3*100000 + 19282 = 319282.
			Assert.Equal(319282, board.scores.Single().score);
			BattleRankList row = GameObject.Find("rank_1").GetComponent<BattleRankList>();
			// The rank row splits the score back into the point text, the KR flag sprite and a
			// grade.
			Assert.Equal(new[] { "P.3", "kr-hd", "grade_1" }, new[] { row.pointTxt.text, row.flag.spriteName, row.rankGrade.spriteName });
			// BinaryToString turns this 16-character bit string into "KR", and "00" gives an empty
			// string.
			Assert.Equal("KR", Vars.BinaryToString("0100101101010010"));
			Assert.Equal("", Vars.BinaryToString("00"));
		}
		finally
		{
			// Unsubscribes so that later board loads no longer write into this test's captured
			// variable.
			GooglePlayManager.ActionLeaderboardLoaded -= loaded;
			PlayerPrefs.path = path;
			Vars.countryCode = country;
			Vars.point = point;
		}
	}
}
