/*
 * A stage info panel that waits off screen at x=8000. setStage fills it from Vars and Levels:
 * stage number, quest icon, mission icons and texts from the Levels.mission JSON, best score and
 * stars. startStage checks that at least one heart remains. If so, it plays the button animation
 * and after 0.5 s gotoGame counts the play, spends a heart and loads the GamePlay scene. If not,
 * it opens the heart "not enough" popup. close returns to the map, and downMotionEnd parks the
 * panel and calls manager.panelUp.
 */
using UnityEngine;
using LitJson;

public class Panel_selectStage : MonoBehaviour {
	public UISprite targetImg;
	public UISprite targetImg_bug;
	public UISprite star_1;
	public UISprite star_2;
	public UISprite star_3;
	public UISprite questImg;
	public UISprite smallMission_1;
	public UISprite smallMission_2;
	public UISprite levelImg;
	public UILabel stageTxt;
	public UILabel scoreTxt;
	public UILabel smallMission_1_Txt;
	public UILabel smallMission_2_Txt;
	public GameObject mission_1;
	public GameObject mission_2;
	public MenuManager manager;
	public GameObject[] resize;
	public UILabel[] labels;

	void Awake(){
		// Scales the inner panel only when screenWid is below 1. Wider screens keep the authored
		// scale.
		if(Vars.screenWid<1){
			transform.FindChild("Panel").localScale= new Vector3(Vars.screenWid,Vars.screenWid,0);	
		}
	}

	void Start () {
		if(Vars.fontManager!=null){
			Vars.fontManager.getFont(labels);
			labels[0].text=Vars.fontManager.rang["play"];
			
		}
		manager.resize(resize);
		transform.localPosition=new Vector3(8000,0,0);
	}
	
	void setStage() {
		// Resets the bug overlay and mission_2 visibility, because an earlier call may have
		// changed them.
		targetImg_bug.enabled=false;
		
		mission_2.SetActive(true);
		stageTxt.text=Vars.stage.ToString();
		
		// A questStage value of 1 selects quest_1. Any other value selects quest_5.
		if(Vars.questStage[Vars.stage]==1){
			questImg.spriteName="quest_1";
		}else{
			questImg.spriteName="quest_5";
		}
		
		// jd[0] is compared with "NONE", "SHOOT" and "TIMER", jd[1] is shown as the move or time
		// limit, and jd[2] equal to "BUG" selects ladybug goals. For example, ["SHOOT", 20, "BUG"]
		// gives the mode_4 target, "MOVE : 20" and a ladybug second mission.
		JsonData jd=JsonMapper.ToObject (Levels.mission);
		// Restores the default position, since the NONE-without-BUG case below moves mission_1
		// down.
		mission_1.transform.localPosition=new Vector3(-70,-30,0);
		if (jd [0].ToString () == "NONE") {
			smallMission_1.spriteName="mode_3";
			smallMission_1_Txt.text="BUBBLE : "+Levels.bubbleCount;
			mission_1.transform.localPosition=new Vector3(-70,-30,0);
			if (jd [2].ToString () == "BUG") {
				targetImg.spriteName="mode_2";
				smallMission_2.spriteName="mode_2";
				smallMission_2_Txt.text="LADYBUG : "+Levels.ladybugCount;
			} else {
				targetImg.spriteName="mode_3";
				mission_1.transform.localPosition=new Vector3(-70,-60,0);
				mission_2.SetActive(false);
			}
		} else {
			if (jd [0].ToString () == "SHOOT") {
				targetImg.spriteName="mode_4";
				smallMission_1.spriteName="mode_4";
				smallMission_1_Txt.text="MOVE : "+jd [1].ToString ();
				if (jd [2].ToString () == "BUG") {
					smallMission_2.spriteName="mode_2";
					smallMission_2_Txt.text="LADYBUG : "+Levels.ladybugCount;
				} else {
					smallMission_2.spriteName="mode_3";
					smallMission_2_Txt.text="BUBBLE : "+Levels.bubbleCount;
				}
			}
			if (jd [0].ToString () == "TIMER") {
				targetImg.spriteName="mode_1";
				smallMission_1.spriteName="mode_1";
				smallMission_1_Txt.text="TIME : "+jd [1].ToString ();
				if (jd [2].ToString () == "BUG") {
					smallMission_2.spriteName="mode_2";
					smallMission_2_Txt.text="LADYBUG : "+Levels.ladybugCount;
				} else {
					smallMission_2.spriteName="mode_3";
					smallMission_2_Txt.text="BUBBLE : "+Levels.bubbleCount;
				}
			}
		}
		// The bug overlay appears only when jd[2] is "BUG" and jd[0] is not "NONE". For NONE with
		// BUG, targetImg itself already shows mode_2.
		if (jd [2].ToString () == "BUG") {
			targetImg_bug.enabled=true;
			if (jd [0].ToString () == "NONE") {
				targetImg_bug.enabled=false;
			}
		}
		scoreTxt.text=Vars.score[Vars.stage].ToString();
		
		star_1.enabled=false;
		star_2.enabled=false;
		star_3.enabled=false;
		
		// Stars are cumulative: a stored value of 2 lights star_1 and star_2.
		if(Vars.star[Vars.stage]>=1){
			star_1.enabled=true;
		}
		if(Vars.star[Vars.stage]>=2){
			star_2.enabled=true;
		}
		if(Vars.star[Vars.stage]>=3){
			star_3.enabled=true;
		}
		// Places levelImg at the left edge of the centred stage label. For example, a label at x=0
		// with width 60 puts it at x=-30, y=386.
		levelImg.transform.localPosition=new Vector3(stageTxt.transform.localPosition.x-stageTxt.width/2,386,0);
	}
	
	void startStage(GameObject obj){
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"),0.3f);
		// The heart is only deducted in gotoGame, after the 0.5 s button animation.
		if(Vars.myHeart>0){
			obj.animation.Play("BtnAnim");
			Invoke("gotoGame",0.5f);
		}else{
			manager.notEnough("heart");
		}
	}
	
	void gotoGame(){
		Vars.playCount++;
		manager.useHeart();
		Application.LoadLevel("GamePlay");	
	}
	
	void close(){
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"),0.3f);
		manager.changeMenu(PanelName.Map);
	}
	
	void downMotionEnd(){
		transform.localPosition=new Vector3(8000,0,0);
		manager.panelUp();
	
	}
}
