using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Joins the game to the Google Play plug-in: sign-in, billing, the ad banner, the device's
/// language and country, leaderboards, achievements and battle invitations.
/// </summary>
public class GPGS : Singleton<GPGS> {

	const string LEADERBOARD_STAGE = "LEADERBOARD_ID_STAGE";
	const string LEADERBOARD_BATTLE = "LEADERBOARD_ID_BATTLE";

	public string countryCode = string.Empty;
	public AndroidAdBanner banner;
	/// <summary>1 asks the map to rebuild the friend icons; MenuManager clears it.</summary>
	public int viewRanking;
	public GPLeaderBoard loadedLeaderBoard;

	public bool IsInterstitialAdReady {
		get { return SA_Singleton<AndroidAdMobController>.instance.isInterstitialReady; }
	}

	void Awake () {
		SA_Singleton<GooglePlayConnection>.instance.addEventListener("player_connected", OnPlayerConnected);
		GooglePlayManager.ActionLeaderboardLoaded += OnLeaderboardLoaded;
		GooglePlayRTM.ActionInvitationReceived += OnInvite;
		if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED) {
			OnPlayerConnected();
		}
	}

	public void init () {
		SA_Singleton<GooglePlayConnection>.instance.connect();
		Singleton<Billing>.Instance.init();
		banner = SA_Singleton<AndroidAdMobController>.instance.CreateAdBanner();

		string language;
		using (AndroidJavaClass localeClass = new AndroidJavaClass("java.util.Locale")) {
			using (AndroidJavaObject localeObject = localeClass.CallStatic<AndroidJavaObject>("getDefault")) {
				language = localeObject.Call<string>("getLanguage");
				countryCode = localeObject.Call<string>("getCountry");
			}
		}
		FontManager fontManager = Vars.fontManager != null ? Vars.fontManager : (FontManager)FindObjectOfType(typeof(FontManager));
		fontManager.setLanguage(language);
		// setCountry goes on to the consent popup or the title, so the texts are loaded first.
		fontManager.setCountry(countryCode);
	}

	void OnPlayerConnected () {
		SA_Singleton<GooglePlayManager>.instance.LoadLeaderBoard(LEADERBOARD_STAGE);
	}

	/// <summary>
	/// The stage board lets the map place friends; the battle board fills the battle scene's ranking
	/// panel, one BattleRankList row a player.
	/// </summary>
	void OnLeaderboardLoaded (GPLeaderBoard board) {
		if (board.id == LEADERBOARD_STAGE) {
			loadedLeaderBoard = board;
			viewRanking = 1;
			return;
		}
		BattleManager battle = (BattleManager)FindObjectOfType(typeof(BattleManager));
		if (board.id != LEADERBOARD_BATTLE || battle == null) {
			return;
		}
		GameObject grid = battle.rankingPanel.transform.FindChild("Grid").gameObject;
		foreach (Transform child in grid.transform) {
			Destroy(child.gameObject);
		}
		GameObject rowPrefab = (GameObject)Resources.Load("BattleRankList", typeof(GameObject));
		List<GPScore> scores = board.GetScoresList(GPBoardTimeSpan.ALL_TIME, GPCollectionType.GLOBAL);
		for (int i = 0; i < scores.Count; i++) {
			GameObject row = NGUITools.AddChild(grid, rowPrefab);
			row.name = "rank_" + (i + 1);
			row.GetComponent<BattleRankList>().init(i + 1, (int)scores[i].score, scores[i].playerId);
		}
		grid.GetComponent<UIGrid>().repositionNow = true;
	}

	public void submitScore () {
		SA_Singleton<GooglePlayManager>.instance.SubmitScore(LEADERBOARD_STAGE, Vars.clearStage);
	}

	/// <summary>
	/// The points go above the last five digits, the country code's characters (8 bits each) in
	/// them: 3 points in KR give 3 * 100000 + 0x4B52 = 319282, as BattleRankList.init reads it.
	/// </summary>
	public void submitBattleScore () {
		long flag = 0;
		foreach (char c in Vars.countryCode) {
			flag = flag * 256 + c;
		}
		SA_Singleton<GooglePlayManager>.instance.SubmitScore(LEADERBOARD_BATTLE, (long)Vars.point * 100000 + flag);
	}

	public void LoadScore_Battle () {
		SA_Singleton<GooglePlayManager>.instance.LoadLeaderBoard(LEADERBOARD_BATTLE);
	}

	/// <summary>
	/// step 0 unlocks ACHIEVEMENT_ID_nn, more adds that many steps. A new unlock joins
	/// Vars.achievementComplete so Panel_Reward offers its reward.
	/// </summary>
	public void unlockAchievement (int num, int step) {
		string id = "ACHIEVEMENT_ID_" + num.ToString("00");
		GooglePlayManager manager = SA_Singleton<GooglePlayManager>.instance;
		GPAchievement achievement = manager.GetAchievement(id);
		if (achievement != null && achievement.unlocked) {
			return;
		}
		if (step > 0) {
			manager.IncrementAchievement(id, step);
		} else {
			manager.UnlockAchievement(id);
		}
		achievement = manager.GetAchievement(id);
		if (achievement != null && achievement.unlocked) {
			Vars.achievementComplete += id + ",";
			PlayerPrefs.SetString("achievementComplete", Vars.achievementComplete);
		}
	}

	public void achievement_Bomb () {
		addSteps(1, 1, 2, 3);
	}

	public void achievement_Bubble (int count) {
		addSteps(count, 12, 13);
	}

	public void achievement_Star (int count) {
		addSteps(count, 14, 15);
	}

	void addSteps (int count, params int[] nums) {
		if (count < 1) {
			return;
		}
		foreach (int num in nums) {
			unlockAchievement(num, count);
		}
	}

	/// <summary>
	/// An invitation shows Panel_Invite; in the battle scene its OK accepts there (onInvite_1).
	/// </summary>
	void OnInvite (GP_Invite invite) {
		Vars.inviteId = invite.Id;
		GameObject panel = (GameObject)Instantiate(Resources.Load("Panel_Invite", typeof(GameObject)));
		panel.name = "Panel_Invite";
		if (FindObjectOfType(typeof(BattleManager)) != null) {
			panel.SendMessage("setInvite_1");
		}
	}

	public void onInvite_1 () {
		((BattleManager)FindObjectOfType(typeof(BattleManager))).inGameInvite();
	}

	/// <summary>
	/// From any other scene: the battle scene accepts Vars.inviteId once it has started.
	/// </summary>
	public void onInvite_2 () {
		Vars.inInGameInvite = true;
		LoadScore_Battle();
		Application.LoadLevel("Battle");
	}
}
