// Stand-in for the Google Play games service: players, leaderboards and achievements, kept in a file beside PlayerPrefs' file.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

public enum GPBoardTimeSpan { ALL_TIME, WEEK }

public enum GPCollectionType { GLOBAL }

public class GooglePlayerTemplate
{
	public string playerId;
	public string name;
	public string iconImageUrl;
	public bool hasIconImage { get { return !string.IsNullOrEmpty(iconImageUrl); } }
}

public class GPScore
{
	public string playerId;
	public long score;
	public DateTime time;
}

public class GPAchievement
{
	public string id;
	public string name;
	public string description = string.Empty;
	public int currentSteps;
	public int totalSteps;
	public bool unlocked;
}

public class GPLeaderBoard
{
	public string id;
	public List<GPScore> scores = new List<GPScore>();

	/// <summary>Each player's best score, highest first; WEEK keeps those set in the last seven days.</summary>
	public List<GPScore> GetScoresList(GPBoardTimeSpan timeSpan, GPCollectionType collection)
	{
		// WEEK keeps a player only if their best score overall was set in the last seven days,
		// because each player holds one score and its time. A Google Play weekly board keeps each
		// player's best of the week, so a lower score set this week shows there but not here.
		DateTime from = timeSpan == GPBoardTimeSpan.WEEK ? DateTime.UtcNow.AddDays(-7) : DateTime.MinValue;
		List<GPScore> list = scores.FindAll(s => s.time >= from);
		list.Sort((a, b) => b.score.CompareTo(a.score));
		return list;
	}
}

public class GooglePlayManager : SA_Singleton<GooglePlayManager>
{
	/// <summary>Steps of the incremental achievements as set up on the console; any other takes one.</summary>
	static readonly Dictionary<string, int> totalSteps = new Dictionary<string, int> {
		{ "ACHIEVEMENT_ID_02", 10 }, { "ACHIEVEMENT_ID_03", 50 }, { "ACHIEVEMENT_ID_12", 1000 },
		{ "ACHIEVEMENT_ID_13", 10000 }, { "ACHIEVEMENT_ID_14", 100 }, { "ACHIEVEMENT_ID_15", 300 } };

	public static event Action<GPLeaderBoard> ActionLeaderboardLoaded = delegate { };

	/// <summary>The signed-in player; null until GooglePlayConnection.connect.</summary>
	public GooglePlayerTemplate player;

	string file;
	Dictionary<string, GPLeaderBoard> boards;
	Dictionary<string, string> names;
	Dictionary<string, GPAchievement> achievements;

	public static string dataPath { get { return Path.Combine(Path.GetDirectoryName(Path.GetFullPath(PlayerPrefs.path)), "googleplay.txt"); } }

	public GooglePlayerTemplate GetPlayerById(string id)
	{
		load();
		if (player != null && player.playerId == id) return player;
		return names.ContainsKey(id) ? new GooglePlayerTemplate { playerId = id, name = names[id] } : null;
	}

	public GPAchievement GetAchievement(string id)
	{
		load();
		return achievements.ContainsKey(id) ? achievements[id] : null;
	}

	public void UnlockAchievement(string id)
	{
		if (player == null) return;
		achievement(id).unlocked = true;
		save();
	}

	public void IncrementAchievement(string id, int steps)
	{
		if (player == null) return;
		GPAchievement a = achievement(id);
		// Steps add up here with no cap, so currentSteps can pass totalSteps. Google Play stops an
		// incremental achievement's steps at its total.
		a.currentSteps += steps;
		a.unlocked |= a.currentSteps >= a.totalSteps;
		save();
	}

	public void SubmitScore(string leaderboardId, long score)
	{
		if (player != null) submit(leaderboardId, player.playerId, player.name, score, DateTime.UtcNow);
	}

	/// <summary>Server side: a score that another device's player submits.</summary>
	public void RemoteSubmitScore(string leaderboardId, string playerId, string name, long score)
	{
		submit(leaderboardId, playerId, name, score, DateTime.UtcNow);
	}

	/// <summary>The board arrives through ActionLeaderboardLoaded on the next frame, as from the network.</summary>
	public void LoadLeaderBoard(string leaderboardId)
	{
		if (player != null) StartCoroutine(deliver(board(leaderboardId)));
	}

	IEnumerator deliver(GPLeaderBoard b)
	{
		yield return null;
		ActionLeaderboardLoaded(b);
	}

	GPLeaderBoard board(string id)
	{
		load();
		if (!boards.ContainsKey(id)) boards[id] = new GPLeaderBoard { id = id };
		return boards[id];
	}

	GPAchievement achievement(string id)
	{
		load();
		if (!achievements.ContainsKey(id))
			achievements[id] = new GPAchievement { id = id, name = id, totalSteps = totalSteps.ContainsKey(id) ? totalSteps[id] : 1 };
		return achievements[id];
	}

	void submit(string leaderboardId, string playerId, string name, long score, DateTime time, bool keep = true)
	{
		GPLeaderBoard b = board(leaderboardId);
		names[playerId] = name;
		GPScore s = b.scores.Find(x => x.playerId == playerId);
		if (s == null) b.scores.Add(s = new GPScore { playerId = playerId, score = long.MinValue });
		if (score > s.score) { s.score = score; s.time = time; }
		if (keep) save();
	}

	void load()
	{
		if (file == dataPath) return;
		file = dataPath;
		boards = new Dictionary<string, GPLeaderBoard>();
		names = new Dictionary<string, string>();
		achievements = new Dictionary<string, GPAchievement>();
		if (!File.Exists(file)) return;
		foreach (string line in File.ReadAllLines(file))
		{
			string[] f = line.Split('\t');
			if (f[0] == "S") submit(f[1], f[2], f[3], long.Parse(f[4]), new DateTime(long.Parse(f[5]), DateTimeKind.Utc), false);
			if (f[0] == "A")
			{
				GPAchievement a = achievement(f[1]);
				a.currentSteps = int.Parse(f[2]);
				a.unlocked = f[3] == "1";
			}
		}
	}

	void save()
	{
		List<string> lines = new List<string>();
		foreach (GPLeaderBoard b in boards.Values)
			foreach (GPScore s in b.scores) lines.Add(string.Join("\t", "S", b.id, s.playerId, names[s.playerId], s.score, s.time.Ticks));
		foreach (GPAchievement a in achievements.Values) lines.Add(string.Join("\t", "A", a.id, a.currentSteps, a.unlocked ? 1 : 0));
		File.WriteAllLines(file, lines);
	}
}
