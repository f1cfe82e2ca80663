using UnityEngine;

/// <summary>
/// Loads the saved values into Vars, saving the first-run defaults where none are stored yet.
/// </summary>
public class LoadVars : MonoBehaviour
{
	public void Init()
	{
		// The UI is laid out for 768 x 1280; a wider screen widens it by this factor.
		Vars.screenWid = ((float)Screen.width / Screen.height) / (768f / 1280f);

		Vars.myRuby = Load("myRuby", 10);
		Vars.myHeart = Load("myHeart", 5);
		Vars.maxHeart = Load("maxHeart", 5);
		Vars.lastHeartChargeTime = Load("lastHeartChargeTime", 0);
		Vars.mySkull = Load("mySkull", 0);
		Vars.myItem_0 = Load("myItem_0", 1);
		Vars.myItem_1 = Load("myItem_1", 1);
		Vars.myItem_2 = Load("myItem_2", 1);
		Vars.myItem_3 = Load("myItem_3", 1);
		Vars.bombLevel = Load("bombLevel", 0);
		Vars.bgm = Load("bgm", 1);
		Vars.snd = Load("snd", 1);
		Vars.win = Load("win", 0);
		Vars.lose = Load("lose", 0);
		Vars.point = Load("point", 0);
		Vars.clearStage = Load("clearStage", 0);
		Vars.achievementComplete = PlayerPrefs.GetString("achievementComplete");

		// The roulette's prize is kept for the day it was won; a new day opens the spin again.
		string today = System.DateTime.Now.ToString("yyyyMMdd");
		Vars.dailyEvent = Load("dailyEvent", 0);
		if (PlayerPrefs.GetString("dailyEventDay") != today)
		{
			Vars.dailyEvent = 0;
			PlayerPrefs.SetInt("dailyEvent", 0);
			PlayerPrefs.SetString("dailyEventDay", today);
		}

		LoadList("getStar", Vars.star);
		LoadList("getScore", Vars.score);
	}

	int Load(string key, int firstRun)
	{
		if (!PlayerPrefs.HasKey(key))
		{
			PlayerPrefs.SetInt(key, firstRun);
		}
		return PlayerPrefs.GetInt(key);
	}

	/// <summary>
	/// A saved list has an unused first and last entry, as MenuManager.Start reads "getStar".
	/// </summary>
	void LoadList(string key, int[] values)
	{
		string[] items = PlayerPrefs.GetString(key).Split(',');
		for (int i = 1; i < items.Length - 1 && i < values.Length; i++)
		{
			values[i] = int.Parse(items[i]);
		}
	}
}
