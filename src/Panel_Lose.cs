/*
 * Fills the level-failed panel from the current stage and from Levels.mission, a JSON array whose
 * first item is the mode (NONE, SHOOT or TIMER), whose second is the move or time limit and whose
 * third is BUG or another goal. The mode sets the large target icon and the first of two small
 * mission rows, and the goal sets the second row. With NONE and no BUG goal, the second row is
 * hidden and the first is moved down. Update redraws the score every frame, and gotoMain steps the
 * stage back before leaving the level.
 */
using UnityEngine;
using LitJson;

public class Panel_Lose : MonoBehaviour 
{
	public GameManager manager;
	
	public UILabel stageTxt;
	public UILabel scoreTxt;
	
	public UISprite targetImg;
	public UISprite targetImg_bug;
	public UISprite levelImg;
	public UISprite questImg;
	
	public GameObject mission_1;
	public GameObject mission_2;
	
	public UISprite smallMission_1;
	public UISprite smallMission_2;
	public UILabel smallMission_1_Txt;
	public UILabel smallMission_2_Txt;

	public UILabel[] labels;
	
	void Start () 
	{
		if (Vars.fontManager != null)
		{
			Vars.fontManager.getFont (labels);
		}
		
		if (Vars.fontManager != null)
		{
			labels[0].text = Vars.fontManager.rang["retryLevel"];
		}
		
		targetImg_bug.enabled = false;
		stageTxt.text = Vars.stage.ToString();
		
		// Places the level icon half the stage label's width to the left of that label's x.
		levelImg.transform.localPosition = new Vector3(stageTxt.transform.localPosition.x - (stageTxt.width/2),386,0);
		
		JsonData json = JsonMapper.ToObject (Levels.mission);
		
		if (json[0].ToString() == "NONE")
		{
			if (json[2].ToString() == "BUG")
			{
				targetImg.spriteName = "mode_2";
			}
			else
			{
				targetImg.spriteName = "mode_3";
			}
		}
		else
		{
			if (json[0].ToString() == "SHOOT")
			{
				targetImg.spriteName = "mode_4";
			}
			if (json[0].ToString() == "TIMER")
			{
				targetImg.spriteName = "mode_1";
			}
		}
		// The bug marker shows only when the mode is not NONE and the goal is BUG.
		if (json[2].ToString() == "BUG")
		{	
			targetImg_bug.enabled = true;
			
			if (json[0].ToString() == "NONE")
			{
				targetImg_bug.enabled = false;
			}
		}
		
		if (Vars.questStage[Vars.stage] == 1)
		{
			questImg.spriteName = "quest_1";
		}
		else
		{
			questImg.spriteName = "quest_5";
		}
		
		mission_1.transform.localPosition = new Vector3(-70,-30,0);
		
		if (json[0].ToString() == "NONE")
		{
			smallMission_1.spriteName = "mode_3";
			smallMission_1_Txt.text = "BUBBLE : " + Levels.bubbleCount;
			mission_1.transform.localPosition = new Vector3(-70,-30,0);
			if (json[2].ToString() == "BUG")
			{
				targetImg.spriteName = "mode_2";
				smallMission_2.spriteName = "mode_2";
				smallMission_2_Txt.text = "LADYBUG : " + Levels.ladybugCount;
			}
			else
			{
				targetImg.spriteName = "mode_3";
				mission_1.transform.localPosition = new Vector3(-70,-60,0);
				mission_2.SetActive(false);
			}
		}
		else
		{
			if (json[0].ToString() == "SHOOT")
			{
				targetImg.spriteName = "mode_4";
				smallMission_1.spriteName = "mode_4";
				smallMission_1_Txt.text = "MOVE : " + json[1].ToString();
				
				if (json[2].ToString() == "BUG")
				{
					smallMission_2.spriteName = "mode_2";
					smallMission_2_Txt.text = "LADYBUG : " + Levels.ladybugCount;
				}
				else
				{
					smallMission_2.spriteName = "mode_3";
					smallMission_2_Txt.text = "BUBBLE : " + Levels.bubbleCount;
				}
			}
			if (json[0].ToString() == "TIMER")
			{
				targetImg.spriteName = "mode_1";
				smallMission_1.spriteName = "mode_1";
				smallMission_1_Txt.text = "TIME : " + json[1].ToString();
				
				if (json[2].ToString() == "BUG")
				{
					smallMission_2.spriteName = "mode_2";
					smallMission_2_Txt.text = "LADYBUG : " + Levels.ladybugCount;
				}
				else
				{
					smallMission_2.spriteName = "mode_3";
					smallMission_2_Txt.text = "BUBBLE : " + Levels.bubbleCount;
				}

			}
		}
	}
	
	void Update()
	{
		// Uses thousands separators, e.g. 12345 shows as 12,345 under an English culture.
		scoreTxt.text = string.Format("{0:N0}",manager.mission.score);
	}
	
	void gotoMain()
	{
		Vars.continueGame = true;
		// Sets continueGame and lowers Vars.stage by one before exiting, so both values are in
		// place when exitLevel runs.
		Vars.stage --;
		
		close();
	}
	
	void close()
	{
		manager.exitLevel();
	}
}
