using UnityEngine;

/// <summary>
/// The level of Vars.stage, read from Resources/Levels.txt. Each level there is a header line
/// "#stage mode limit mission star1 star2 star3" and then one line a row, one character a cell:
/// '.' empty, '1'-'8' colours, 'A'-'H' iced colours (101-108), 'a'-'h' colours with a 20-shot
/// bomb countdown (1201-1208), and the specials in specialChars: skull, Null, thunder, random,
/// ladybug, rock, slime, slime sub and the thorns L, ML, R, MR.
/// </summary>
public class Levels : MonoBehaviour
{
	public static int[,] bubbles = new int[GameConfig.rows, GameConfig.cols];
	public static int totalLine;
	// JSON arrays for JsonMapper.ToObject: ["SHOOT",30,"BUG"] and [1000,2000,3000].
	public static string mission;
	public static string star;
	public static int bubbleCount;
	public static int ladybugCount;

	const string specialChars = "SNTRLKMm<[>]";
	static int[] specialValues = {9, 10, 11, 12, 15, 16, 18, 19, 31, 32, 33, 34};

	public void Load()
	{
		bubbles = new int[GameConfig.rows, GameConfig.cols];
		totalLine = 0;
		bubbleCount = 0;
		ladybugCount = 0;

		TextAsset textFile = Resources.Load("Levels", typeof(TextAsset)) as TextAsset;
		string[] lines = textFile.text.Replace("\r", "").Split('\n');
		int i = 0;
		while (!lines[i].StartsWith("#" + Vars.stage + " "))
		{
			i++;
		}

		string[] head = lines[i].Split(' ');
		mission = "[\"" + head[1] + "\"," + head[2] + ",\"" + head[3] + "\"]";
		star = "[" + head[4] + "," + head[5] + "," + head[6] + "]";

		for (i++; i < lines.Length && lines[i].Length > 0 && lines[i][0] != '#'; i++, totalLine++)
		{
			for (int col = 0; col < lines[i].Length; col++)
			{
				int val = cellValue(lines[i][col]);
				bubbles[totalLine, col] = val;
				if (val == 15)
				{
					ladybugCount++;
				}
				// Thorns never fall, so they are not among the bubbles to clear.
				if (val != 0 && (val < 31 || val > 34))
				{
					bubbleCount++;
				}
			}
		}
	}

	static int cellValue(char c)
	{
		if (c >= '1' && c <= '8')
		{
			return c - '0';
		}
		if (c >= 'A' && c <= 'H')
		{
			return 101 + c - 'A';
		}
		if (c >= 'a' && c <= 'h')
		{
			return 1201 + c - 'a';
		}
		int n = specialChars.IndexOf(c);
		return n < 0 ? 0 : specialValues[n];
	}
}
