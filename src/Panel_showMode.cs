/*
 * Shows a pre-stage mission summary popup, then either a tutorial or the game. init reads
 * Levels.mission as a JSON array. Element 0 is the mode ("NONE", "SHOOT" or "TIMER"), element 1 is
 * the mode's limit, and element 2 tells whether the second goal is ladybugs ("BUG"). A timed chain
 * follows: init, popupIn after 0.5 s, popupOut after 3.1 s, then gameStart after 0.5 s. The hide
 * and isTuto fields decide what popupOut does when it runs.
 */
using UnityEngine;
using LitJson;

public class Panel_showMode : MonoBehaviour{

	public GameManager manager;
	public UISprite smallMission_1;
	public UISprite smallMission_2;
	public UILabel smallMission_1_Txt;
	public UILabel smallMission_2_Txt;
	
	public GameObject mission_1;
	public GameObject mission_2;
	
	public GameObject popup;
	public GameObject[] resize;
	public GameObject[] repos;
	
	Vector3 oriPos;
	
	bool hide;

	public GameObject tutoObj;
	public GameObject howToPlay;

	public UISprite tutoImg_1;
	public UISprite tutoImg_2;
	public UISprite modeTxt;

	/// <summary>
	/// The manager is optional for the layout calls, but the tutorial objects must be assigned.
	/// </summary>
	void Start(){
		if(manager != null) manager.resize(resize);
		if(manager != null) manager.repos(repos);
		tutoObj.SetActive(false);
		howToPlay.SetActive(false);
	}

	public void init(){

		// Places the popup 2000 units below before its enter animation plays.
		popup.transform.localPosition = new Vector3(0,-2000,0);
		transform.localPosition = new Vector3(0,0,0);

		oriPos = mission_1.transform.localPosition;
	
		JsonData jd = JsonMapper.ToObject(Levels.mission);

		// Mode "NONE" has no move or time limit, so the first goal is the bubble count.
		if(jd[0].ToString() == "NONE"){
            smallMission_1.spriteName = "mode_3";
            smallMission_1_Txt.text = "BUBBLE : " + Levels.bubbleCount;
  
             mission_1.transform.localPosition = oriPos;

            if (jd[2].ToString() == "BUG")
            {
                smallMission_2.spriteName = "mode_2";
                smallMission_2_Txt.text = "LADYBUG : " + Levels.ladybugCount;
            }else{
				// With no ladybug goal, the lone first mission drops 40 units and the second is
				// hidden.
				mission_1.transform.localPosition = oriPos - new Vector3(0,40,0);   
                mission_2.SetActive(false);
	
            }
		}else{
			
			// SHOOT and TIMER show element 1 as the move or time limit. The second goal is
			// ladybugs on "BUG", otherwise bubbles. Any other mode string leaves the sprites and
			// labels as they were.
			if(jd[0].ToString() == "SHOOT"){
                smallMission_1.spriteName = "mode_4";
                smallMission_1_Txt.text = "MOVE : " + jd[1].ToString();
                
                if (jd[2].ToString() == "BUG")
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
			if(jd[0].ToString() == "TIMER"){
                smallMission_1.spriteName = "mode_1";
                smallMission_1_Txt.text = "TIME : " + jd[1].ToString();
                
                if (jd[2].ToString() == "BUG")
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
		Invoke("popupIn",0.5f);
	}
	
	void popupIn(){
		popup.animation.Play("Exit_In");
		Invoke("popupOut",3.1f);
	}
	
	void popupOut(){
		// This check comes before the hide check. So once a tutorial has set isTuto, every call
		// schedules the game start after 0.5 s, even after the exit has already played.
		if(isTuto) {
			 Invoke("gameStartFromTuto",0.5f);
		}

		// hide is only ever set to true, so after the first exit, later calls skip the exit
		// animation and gameStart.
		if(hide){
			return;
		}
		
		hide = true;
		// Cancels the pending popupOut and any other invokes on this behaviour.
		CancelInvoke();
		popup.animation.Play("Exit_Out");
		Invoke("gameStart",0.5f);		
	}

	bool isTuto;
    void gameStartFromTuto()
    {
    		// Moves the panel 4000 units down, then starts play through the manager.
    		transform.localPosition = new Vector3(0, -4000, 0);
        	manager.init();
    }
	void gameStart(){
		// Stages 1, 3, 9, 24, 31 and 251 show a tutorial and set isTuto. Stage 1 uses the
		// howToPlay panel, and the others fill tutoObj with stage-specific sprites. Every other
		// stage starts at once.
		if(Vars.stage == 1) {
			isTuto = true;
			howToPlay.SetActive (true);
			howToPlay.transform.localPosition = new Vector3(0,0,0);
		}
		else if(Vars.stage == 3) {
			isTuto = true;
			tutoImg_1.spriteName = "tuto_2_1";
			tutoImg_2.spriteName = "tuto_2_2";
			modeTxt.spriteName = "text_25";
			tutoObj.SetActive (true);
			tutoObj.transform.localPosition = new Vector3(0,0,0);
			
		}

		else if(Vars.stage == 9) {
			isTuto = true;
			tutoImg_1.spriteName = "tuto_1_1";
			tutoImg_2.spriteName = "tuto_1_2";
			modeTxt.spriteName = "text_26";
			tutoObj.SetActive (true);
			tutoObj.transform.localPosition = new Vector3(0,0,0);
		}

		else if(Vars.stage == 24) {
			isTuto = true;
			tutoImg_1.spriteName = "tuto_3_1";
			tutoImg_2.spriteName = "tuto_3_2";
			modeTxt.spriteName = "text_24";
			tutoObj.SetActive (true);
			tutoObj.transform.localPosition = new Vector3(0,0,0);
		}

		else if(Vars.stage == 31) {
			isTuto = true;
			tutoImg_1.spriteName = "tuto_4_1";
			tutoImg_2.spriteName = "tuto_4_2";
			modeTxt.spriteName = "text_26";
			tutoObj.SetActive (true);
			tutoObj.transform.localPosition = new Vector3(0,0,0);
		}

		else if(Vars.stage == 251) {
			isTuto = true;
			tutoImg_1.spriteName = "tuto_5_1";
			tutoImg_2.spriteName = "tuto_5_2";
			modeTxt.spriteName = "text_24";
			tutoObj.SetActive (true);
			tutoObj.transform.localPosition = new Vector3(0,0,0);
		}
				
		else{
			transform.localPosition = new Vector3(0,-4000,0);
			manager.init();
		}
	}
			
	/// <summary>
	/// Turns on tutorial mode without changing the tutorial sprites. The argument is not read.
	/// </summary>
	void setItemTuto(int num){
		isTuto = true;
		tutoObj.SetActive (true);
	}
	void Update () {

	}
}
