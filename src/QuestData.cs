/// <summary>
/// The quests: three stages each, all to be cleared with 3 stars, and a reward "kind_count" (kinds
/// gold, guide, rain, fire, thunder). questComplete is indexed by quest number, from 1; Panel_Collection
/// loads it from and QuestList saves it to the "completeData" PlayerPrefs string.
/// </summary>
public class QuestData
{
	static int[,] questStages = {
		{2, 4, 6}, {8, 11, 14}, {17, 20, 23}, {26, 29, 33}, {36, 40, 44},
		{48, 52, 56}, {60, 65, 70}, {75, 80, 85}, {90, 95, 100}, {105, 110, 115},
		{120, 125, 130}, {135, 140, 145}, {150, 156, 162}, {168, 174, 180}, {186, 192, 198},
		{204, 210, 216}, {222, 228, 234}, {240, 246, 252}, {254, 257, 260}
	};
	static string[] questRewards = {
		"guide_1", "rain_1", "gold_1", "fire_1", "thunder_1",
		"guide_2", "rain_2", "gold_2", "fire_2", "thunder_2",
		"guide_3", "rain_3", "gold_3", "fire_3", "thunder_3",
		"rain_3", "fire_3", "thunder_3", "gold_3"
	};

	public static int questCount = questStages.GetLength(0);
	public static int[] questComplete = new int[questCount + 1];

	public static int[] getQuestStage(int num)
	{
		return new int[] {questStages[num, 0], questStages[num, 1], questStages[num, 2]};
	}

	public static string getQuestReward(int num)
	{
		return questRewards[num];
	}
}
