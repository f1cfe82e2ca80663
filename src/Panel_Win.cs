using UnityEngine;

/// <summary>
/// Win screen: shows the stage, score and stars and saves the result.
/// </summary>
public class Panel_Win : MonoBehaviour 
{
	public GameManager manager;
	
	public UILabel stageTxt;
	public UILabel scoreTxt;
	
	public UISprite levelImg;
	public UISprite questImg;
	
	public UISprite star_1;
	public UISprite star_2;
	public UISprite star_3;

	public UILabel[] labels;
	
	void Start () 
	{
		if (Vars.fontManager != null)
		{
			Vars.fontManager.getFont (labels);
			labels[0].text = Vars.fontManager.rang["nextLevel"];
		}
	}
	
	void setStage()
	{
		int score = manager.mission.score;
		// Stars as the mission panel counted them against the Levels.star thresholds.
		int star = manager.mission.starComplete;
		
		stageTxt.text = Vars.stage.ToString();
		scoreTxt.text = string.Format("{0:N0}", score);
		levelImg.transform.localPosition = new Vector3(stageTxt.transform.localPosition.x - (stageTxt.width/2),386,0);
		
		if (Vars.questStage[Vars.stage] == 1)
		{
			questImg.spriteName = "quest_1";
		}
		else
		{
			questImg.spriteName = "quest_5";
		}
		
		star_1.enabled = star >= 1;
		star_2.enabled = star >= 2;
		star_3.enabled = star >= 3;
		
		// A replay keeps the better stars and score.
		if (star > Vars.star[Vars.stage])
		{
			Vars.star[Vars.stage] = star;
		}
		if (score > Vars.score[Vars.stage])
		{
			Vars.score[Vars.stage] = score;
		}
		if (Vars.stage > Vars.clearStage)
		{
			Vars.clearStage = Vars.stage;
			PlayerPrefs.SetInt("clearStage", Vars.clearStage);
		}
		
		// Same layout as MenuManager.Start parses: an unused first and last entry around stages 1
		// to totalStage.
		string strStar = "0";
		string strScore = "0";
		for (int i = 1; i <= Vars.totalStage; i++)
		{
			strStar += "," + Vars.star[i];
			strScore += "," + Vars.score[i];
		}
		PlayerPrefs.SetString("getStar", strStar + ",0");
		PlayerPrefs.SetString("getScore", strScore + ",0");
		
		Singleton<GPGS>.Instance.submitScore();
	}
	
	void nextStage()
	{
		// The map opens stage + 1 once it has loaded.
		Vars.continueGame = true;
		
		close();
	}
	
	void close()
	{
		manager.exitLevel();
	}
}
