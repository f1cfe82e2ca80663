/*
 * Plays the battle mode through World commands (scene loads, clicks, screen touches, waits, and
 * events and messages from the opposing peer). It checks what this side sends and calls on
 * GooglePlayRTM.instance, the counters in Vars and PlayerPrefs, the guest icon and the
 * end-of-round panel. Match() is the setup most facts share: it loads Battle, clears the sent log,
 * matches and answers the stage handshake. A round's level is 900 plus both sides' rolls, which
 * lets Match pick a level through the opponent's roll. End messages carry the sender's result:
 * GAMEEND for a win, GAMELOSE for a loss.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class BattleTests
{
	static GooglePlayRTM Rtm { get { return GooglePlayRTM.instance; } }
	static BattleManager Battle { get { return World.Find<BattleManager>(); } }

	// This side's roll, from the last STAGE message it sent.
	static int MyRoll()
	{
		// Last, because the roll may be sent more than once; Substring(6) drops "STAGE=", so
		// "STAGE=12,KR,..." gives 12, and it throws if no STAGE was sent.
		string m = Rtm.sent.Last(s => s.StartsWith("STAGE="));
		return int.Parse(m.Substring(6).Split(',')[0]);
	}

	// Into the battle scene, matched, and the round started on the opponent's roll of 5, or on the
	// roll that makes the level `level`.
	static BattleManager Match(int level = 0)
	{
		World.Load("Battle");
		Rtm.sent.Clear();
		World.Do("click BattleManager autoMatch", "peer status connecting", "peer status active", "wait 1.5");
		// This side's roll is already out after the earlier wait 1.5, so the opponent sends the
		// rest: for level 940 with my roll 12 it sends 28, and 900 + 12 + 28 = 940.
		int roll = level == 0 ? 5 : level - 900 - MyRoll();
		World.Do("peer send STAGE=" + roll + ",KR,3,1,7,Kim,none", "wait 2");
		return Battle;
	}

	static Panel_BattleGameEnd End { get { return World.Find<Panel_BattleGameEnd>(); } }

	[Fact]
	public void MatchingTradesStagesAndBothPlayLevel900PlusBothRolls()
	{
		World.Load("Main");
		World.SideMenu("battle");
		World.Do("wait 1", "click BattleManager autoMatch");
		BattleManager b = Battle;
		Assert.True(b.searchLoading.activeSelf);
		Assert.Equal("FindMatch 1 1", Rtm.calls.Last());
		Rtm.sent.Clear();
		World.Do("click BattleManager invite", "peer status connecting");
		Assert.Equal("OpenInvitationBoxUI 1 1", Rtm.calls.Last());
		Assert.False(b.searchLoading.activeSelf);
		Assert.True(b.guestIcon.gameObject.activeSelf);
		World.Do("peer status active", "wait 1.5");
		// Once the room is active exactly one message has gone out, the STAGE one; after the roll
		// and the next field it carries win, lose, point, player name and none.
		string[] mine = Rtm.sent.Single().Split(',');
		Assert.Equal(new[] { Vars.win + "", Vars.lose + "", Vars.point + "", GooglePlayManager.instance.player.name, "none" }, mine.Skip(2));
		World.Do("peer send STAGE=5,KR,3,1,7,Kim,none", "wait 2");
		int roll = MyRoll();
		Assert.InRange(roll, 1, 37);
		// With my roll 12 and the peer's 5, the level is 900 + 12 + 5 = 917.
		Assert.Equal(900 + roll + 5, Vars.stage);
		Assert.NotNull(GameObject.Find("bubble_0_0"));
		PlayerInfo g = b.guestIcon;
		// The peer's fields fill the guest icon: the name, then win, lose and point, while KR
		// becomes the flag sprite kr-hd.
		Assert.Equal(new[] { "Kim", "3", "1", "7", "kr-hd" }, new[] { g.playerName.text, g.win.text, g.lose.text, g.point.text, g.flag.spriteName });
	}

	[Fact]
	public void ParkedBubblesAreSentTheOpponentsShownAndOverflowEndsTheRound()
	{
		BattleManager b = Match();
		// Two shots straight up: the second (or the first) hits a taken cell and steps back. Each sends
		// the cell it is set in, which was free before the shot.
		BubbleGrid mine = b.GetComponent<BubbleGrid>();
		for (int shot = 0; shot < 2; shot++)
		{
			Rtm.sent.Clear();
			// Occupied cells before the shot, so the reported cell can be shown to have been free.
			bool[,] taken = new bool[GameConfig.rows, GameConfig.cols];
			for (int r = 0; r < GameConfig.rows; r++) for (int c = 0; c < GameConfig.cols; c++) taken[r, c] = mine.Get(r, c) != null;
			World.Do("touch 384 900", "wait 1.5");
			int[] cell = Rtm.sent.Single().Substring("PARKBUBBLE=".Length).Split(',').Select(int.Parse).ToArray();
			Assert.False(taken[cell[0], cell[1]]);
			// The cell is empty again if the bubble popped at once; otherwise its Bubble.Type as
			// an int equals the third field.
			Assert.True(mine.Get(cell[0], cell[1]) == null || (int)mine.Get(cell[0], cell[1]).type == cell[2]);
		}

		// The opponent's board: a lone bubble, then a chain of three that pops and lets it drop.
		BubbleGrid guest = b.guestPanel.GetComponent<BubbleGrid>();
		World.Do("peer send PARKBUBBLE=21,0,2", "peer send PARKBUBBLE=20,0,1", "peer send PARKBUBBLE=20,1,1");
		Assert.Equal(Bubble.Type.Color1, guest.Get(20, 1).type);
		Assert.NotNull(guest.Get(21, 0));
		World.Do("peer send PARKBUBBLE=20,2,1");
		Assert.True(new[] { guest.Get(20, 0), guest.Get(20, 1), guest.Get(20, 2), guest.Get(21, 0) }.All(x => x == null));

		int win = Vars.win, lose = Vars.lose;
		// Shoots straight up at most 80 times, until either counter changes, that is until one
		// board overflows.
		for (int i = 0; i < 80 && Vars.win == win && Vars.lose == lose; i++) World.Do("touch 384 900", "wait 1.5");
		string last = Rtm.sent.Last();
		// This side's last message is its own result: GAMELOSE means it lost, GAMEEND that it won.
		Assert.Equal(last == "GAMELOSE" ? "LOSE" : "WIN", End.resultTxt.text);
		Assert.Equal(last == "GAMELOSE" ? lose + 1 : lose, Vars.lose);
		Assert.Equal(last == "GAMEEND" ? win + 1 : win, Vars.win);
	}

	[Fact]
	public void AWinIsSavedSubmittedAndTheRankingDecodesPointsGradeAndFlag()
	{
		World.Load("Main");
		// Two other players' leaderboard scores are entered first, so the ranking panel lists them
		// beside this player's row.
		World.Do("peer score LEADERBOARD_ID_BATTLE p123456 Kim 719282", "peer score LEADERBOARD_ID_BATTLE p654321 Lee 19282");
		Vars.point = 1000;
		int win = Vars.win;
		Match();
		World.Do("peer send GAMELOSE", "wait 1");
		// The peer's GAMELOSE is this side's win, worth 2 points (1000 to 1002), and both win and
		// point are already saved in PlayerPrefs.
		Assert.Equal(new[] { "WIN", "+2", "P.1002" }, new[] { End.resultTxt.text, End.addPoint.text, End.point.text });
		Assert.Equal(win + 1, PlayerPrefs.GetInt("win"));
		Assert.Equal(1002, PlayerPrefs.GetInt("point"));
		BattleRankList[] rows = Battle.rankingPanel.transform.FindChild("Grid").Cast<Transform>().Select(t => t.GetComponent<BattleRankList>()).ToArray();
		BattleRankList kim = rows.Single(r => r.nameTxt.text == "Kim"), me = rows.Single(r => r.pointTxt.text == "P.1002");
		Assert.Equal(new[] { "P.7", "grade_1", "kr-hd" }, new[] { kim.pointTxt.text, kim.rankGrade.spriteName, kim.flag.spriteName });
		Assert.Equal("P.0", rows.Single(r => r.nameTxt.text == "Lee").pointTxt.text);
		Assert.Equal(new[] { "grade_5", Vars.countryCode.ToLower() + "-hd" }, new[] { me.rankGrade.spriteName, me.flag.spriteName });
		Assert.Equal("rank_1", me.name);
	}

	[Fact]
	public void APeerLeavingOrDisconnectingMidRoundIsAWinAndExitLeavesTheRoom()
	{
		Match();
		int win = Vars.win, point = Vars.point;
		World.Do("peer left", "wait 1");
		// A peer leaving counts as a win worth only 1 point, and the replay button is disabled.
		Assert.Equal(new[] { "WIN", "+1" }, new[] { End.resultTxt.text, End.addPoint.text });
		Assert.False(End.replayBtn.GetComponent<BoxCollider>().enabled);
		World.Refused("click Panel_BattleGameEnd replay");
		World.Do("click Panel_BattleGameEnd exit", "wait 1");
		Assert.Equal("LeaveRoom", Rtm.calls.Last());
		Assert.False(Battle.guestIcon.gameObject.activeSelf);
		Assert.Equal(0f, Battle.rankingPanel.transform.localPosition.x);
		Match();
		World.Do("peer disconnect", "wait 1");
		// Both rounds were won because the peer went away, so 2 wins and 1 + 1 points.
		Assert.Equal(win + 2, Vars.win);
		Assert.Equal(point + 2, Vars.point);
	}

	[Fact]
	public void AnInvitationShowsThePopupNoDeclinesAndOkAcceptsInTheBattleScene()
	{
		World.Load("Main");
		World.Do("peer invite inv1 Kim");
		Assert.NotNull(GameObject.Find("Panel_Invite"));
		World.Do("click Panel_Invite noClick");
		Assert.Null(GameObject.Find("Panel_Invite"));
		Assert.Equal("DeclineInvitation inv1", Rtm.calls.Last());
		// Accepting from Main loads Battle, hence the wait 2; an invitation that arrives while in
		// Battle is accepted the same way.
		World.Do("peer invite inv2 Lee", "click Panel_Invite okClick", "wait 2");
		Assert.Equal("Battle", Application.loadedLevelName);
		Assert.Equal("AcceptInvitation inv2", Rtm.calls.Last());
		World.Do("peer invite inv3 Park", "click Panel_Invite okClick");
		Assert.Equal("AcceptInvitation inv3", Rtm.calls.Last());
	}

	// ---- the rules ----

	[Fact]
	public void MessagesAreParsedByKeywordOnlyInAnActiveRoomAndOnceARoundEnds()
	{
		World.Load("Battle");
		int win = Vars.win, lose = Vars.lose;
		// The room is only connecting, so a loss message, a STAGE and a leave all change nothing.
		World.Do("click BattleManager autoMatch", "peer status connecting", "peer send GAMELOSE", "peer send STAGE=5,KR,3,1,7,Kim,none", "peer left");
		Assert.Equal(win, Vars.win);
		Assert.Equal("", Battle.guestIcon.playerName.text);

		BattleManager b = Match();
		int stage = Vars.stage;
		// A second STAGE in a started round is dropped, while PARKBUBBLE still lands; type 4 shows
		// as Color4.
		World.Do("peer send STAGE=9,JP,0,0,0,Sato,none", "peer send PARKBUBBLE=20,3,4", "wait 2");
		Assert.Equal(stage, Vars.stage);
		Assert.Equal("Kim", b.guestIcon.playerName.text);
		Assert.Equal(Bubble.Type.Color4, b.guestPanel.GetComponent<BubbleGrid>().Get(20, 3).type);
		// Only the first end message counts: the peer's GAMEEND is this side's loss, and the
		// GAMELOSE after it is ignored.
		World.Do("peer send GAMEEND", "peer send GAMELOSE", "wait 1");
		Assert.Equal(new[] { lose + 1, win }, new[] { Vars.lose, Vars.win });
		Assert.Equal("LOSE", End.resultTxt.text);
	}

	[Fact]
	public void TheStageHandshakeResendsOneRollUntilBothAreKnownAndTakesTheFirstGuestRoll()
	{
		World.Load("Battle");
		Vars.stage = 0;
		Rtm.sent.Clear();
		// With no peer roll for 3.5 s, this side keeps resending its STAGE, at least three times.
		World.Do("click BattleManager autoMatch", "peer status connecting", "peer status active", "wait 3.5");
		Assert.True(Rtm.sent.Count >= 3);
		// A roll of 0 means "not chosen yet": it is sent, then rolled again.
		Assert.Single(Rtm.sent.Where(m => !m.StartsWith("STAGE=0,")).Distinct());
		Assert.Equal(0, Vars.stage);
		// Of two peer rolls the level uses the first, 5, not 9.
		World.Do("peer send STAGE=5,KR,3,1,7,Kim,none", "peer send STAGE=9,KR,3,1,7,Kim,none", "wait 2");
		int roll = MyRoll();
		Assert.Equal(900 + roll + 5, Vars.stage);
		Rtm.sent.Clear();
		World.Do("wait 3");
		Assert.Empty(Rtm.sent);
	}

	[Fact]
	public void ARematchStartsWhenBothSidesAskInEitherOrderAgainAfterEachRound()
	{
		Match();
		Rtm.sent.Clear();
		// The peer wins and asks for a rematch first: the request shows, and no new STAGE goes out
		// until this side asks too.
		World.Do("peer send GAMEEND", "peer send REMATCH", "wait 1.5");
		Assert.True(End.requestRematch.activeSelf);
		Assert.DoesNotContain(Rtm.sent, s => s.StartsWith("STAGE="));
		Rtm.sent.Clear();
		World.Do("click Panel_BattleGameEnd replay", "wait 1.5");
		// REMATCH goes out before the new STAGE, and the new round's guest stats replace the old
		// ones, win 3 becoming 4.
		Assert.Equal("REMATCH", Rtm.sent[0]);
		World.Do("peer send STAGE=7,KR,4,1,9,Kim,none", "wait 2");
		int roll = MyRoll();
		Assert.Equal(900 + roll + 7, Vars.stage);
		Assert.Equal("4", Battle.guestIcon.win.text);

		// Next round in the other order: this side asks first, so the peer's REMATCH alone
		// triggers a single STAGE.
		World.Do("peer send GAMELOSE", "wait 1", "click Panel_BattleGameEnd replay", "wait 1.5");
		Rtm.sent.Clear();
		World.Do("peer send REMATCH", "wait 1.5");
		Assert.StartsWith("STAGE=", Rtm.sent.Single());
	}

	[Fact]
	public void AShotDeepInATakenCellStepsBackUntilItsCellIsFreeAndSendsThatCell()
	{
		// On level 940 this shot stops below and right of (2,8)'s centre; half a step back is still in (2,8).
		BattleManager b = Match(940);
		// The 2 comes back as the last field of the sent message.
		b.shooter.setImg(2);
		Rtm.sent.Clear();
		World.Do("touch 653.72 345.38", "wait 1.5");
		Assert.Equal("PARKBUBBLE=3,8,2", Rtm.sent.Single());
		// (2,8) keeps its Color4 bubble; the shot was set one row lower, in (3,8).
		Assert.Equal(Bubble.Type.Color4, b.GetComponent<BubbleGrid>().Get(2, 8).type);
	}
}
