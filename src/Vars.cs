/*
 * Static fields that every scene reads and writes directly: the player's counts, items and sound
 * settings, per-stage progress, panel switching and battle or invitation state. Two helpers turn a
 * battle point total into a grade sprite name and a string of bits into text.
 */
using UnityEngine;

/// <summary>
/// The state every scene shares. LoadVars fills it from PlayerPrefs once, when screenWid is still 0.
/// </summary>
public class Vars
{
	public static float screenWid = 0;
	public static string countryCode = string.Empty;
	public static FontManager fontManager;
	public static SoundSource sound;

	public static int myRuby;
	public static int myHeart;
	public static int maxHeart;
	public static int chargeTime = 600;
	public static int lastHeartChargeTime;
	public static int mySkull;
	public static int myItem_0;
	public static int myItem_1;
	public static int myItem_2;
	public static int myItem_3;
	public static int bombLevel;
	public static int dailyEvent;
	public static int bgm;
	public static int snd;

	public static int totalStage = 260;
	public static int clearStage;
	public static int stage;
	/// <summary>
	/// Each array is made once, when the class initializes, with totalStage + 2 = 262 slots
	/// (indices 0 to 261). Assigning totalStage later does not resize them.
	/// </summary>
	public static int[] star = new int[totalStage + 2];
	public static int[] score = new int[totalStage + 2];
	public static int[] questStage = new int[totalStage + 2];
	public static int totalStar;

	public static PanelName currentPanelName;
	public static PanelName changePanelName;
	public static bool continueGame;
	public static int playCount;
	public static bool isBtnEnabled = true;
	public static bool test;

	public static int win;
	public static int lose;
	public static int point;
	public static bool hasInvitation;
	public static bool inInGameInvite;
	public static string inviteId = string.Empty;
	public static string achievementComplete = string.Empty;

	/// <summary>
	/// The grade sprite for a battle point total.
	/// </summary>
	public static string getGrade(int point)
	{
		int[] limits = new int[] { 10, 30, 60, 100 };
		int grade = 1;
		// The bounds test must come first so that limits[grade - 1] is never read past the end.
		// For example, 45 passes 10 and 30 but fails 60, so it gives "grade_3". A total of 100 or
		// more gives "grade_5", and one below 10 gives "grade_1".
		while (grade <= limits.Length && point >= limits[grade - 1])
		{
			grade++;
		}
		return "grade_" + grade;
	}

	/// <summary>
	/// Eight bits a character: "0100101101010010" gives "KR".
	/// </summary>
	public static string BinaryToString(string bits)
	{
		string str = string.Empty;
		// A trailing group shorter than eight bits is dropped, so an empty string gives an empty
		// string.
		for (int i = 0; i + 8 <= bits.Length; i += 8)
		{
			str += (char)System.Convert.ToInt32(bits.Substring(i, 8), 2);
		}
		return str;
	}
}
