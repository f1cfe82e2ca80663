/*
 * Runs the in-game mission HUD. setMission must run before play: it reads the level's mission and
 * star JSON from Levels, picks the mission and limit kinds, and places the three star markers
 * along the fill bar. The game manager then drives score, skull, bug, bubble and limit updates,
 * and the repeating timer. Each score change runs checkStar, which earns stars in order and
 * updates the fill bar. A timer that reaches zero sets the manager's continueType to 2 and calls
 * loseCallback.
 */
using UnityEngine;
using LitJson;

public class Panel_Mission : MonoBehaviour {
	public GameManager manager;
	
	public UILabel scoreTxt;
	public UILabel missionTxt;
	public UILabel getSkull;
	public UILabel timeBonusScoreTxt;
	public UILabel levelTxt;
	public UISprite mode;
	
	public UISprite starFill;
	public UISprite star_1;
	public UISprite star_2;
	public UISprite star_3;
	
	public UISprite levelImg;
	
	public GameObject startEffect;
	
	public GameObject timEffect; 
	
	/// <summary>
	/// 2 when the mission JSON says "BUG", otherwise 1; it selects the mission text format.
	/// </summary>
	public int missionTyep;
	public int bugCount;
	public int score;
	public int getSkullCount;
	/// <summary>
	/// Stars earned so far, from 0 to 3; checkStar only moves it one threshold at a time, in order.
	/// </summary>
	public int starComplete;
	
	/// <summary>
	/// 0 none, 1 shots, 2 timer; unchanged if the JSON string matches none of them.
	/// </summary>
	public int limitTyep;
	public int limitCount;
	
	public int starPoint_1;
	public int starPoint_2;
	public int starPoint_3;
	
	public GameObject[] resize;
	public GameObject[] repos;
	
	int timeBonus;
	
	void Start(){
		
		timEffect.SetActive(false);
		
		timeBonusScoreTxt.enabled = false;
		
		// On narrow screens the y of repos[4] is scaled and raised 5, e.g. y 100 at screenWid 0.8
		// becomes 85.
		if(Vars.screenWid < 1){ 
			repos[4].transform.localPosition = new Vector3(0,repos[4].transform.localPosition.y*Vars.screenWid+5,0);
		}
		
		levelTxt.text = Vars.stage.ToString();
		// Keeps the icon just left of the label, half its width plus 2 away, however many digits
		// the stage has.
		levelImg.transform.localPosition = levelTxt.transform.localPosition - new Vector3(levelTxt.width/2+2,0,0);
	}
	
	public void setMission(){
		
		manager.resize(resize);
		
		if(Vars.screenWid < 1){			
			manager.repos(repos);
		}
		
		// Indexes used: [0] limit kind, [1] limit count, [2] mission kind.
		JsonData ja = JsonMapper.ToObject(Levels.mission);
		scoreTxt.text = score.ToString();
		getSkull.text = getSkullCount.ToString();
		
		starFill.fillAmount = 0;
		
		if(ja[2].ToString() == "BUG"){
			missionTyep = 2;
			mode.spriteName = "mode_2";
		}else{
			missionTyep = 1;
			mode.spriteName = "mode_3";
		}
		
		if(ja[0].ToString() == "NONE"){
			limitTyep = 0;
			manager.gameUI.gameLimit.enabled = false;
		}else if(ja[0].ToString() == "SHOOT"){
			limitTyep = 1;
		}else if(ja[0].ToString() == "TIMER"){
			limitTyep = 2;
		}
		
		// Parsed even for "NONE", so [1] must always hold an integer.
		limitCount =int.Parse(ja[1].ToString());
		manager.gameUI.gameLimit.text = limitCount.ToString();
		
		setMissionTxt();
		setStarPosition();
	}
	
	void setMissionTxt(){
		if(missionTyep == 2){//벌레처리
			missionTxt.text = bugCount.ToString()+"/"+Levels.ladybugCount.ToString();
		}else{//제거
			missionTxt.text = Levels.bubbleCount.ToString();
		}
	}
	
	void setStarPosition(){
		JsonData ja = JsonMapper.ToObject(Levels.star);
		
		starPoint_1 = int.Parse(ja[0].ToString());
		starPoint_2 = int.Parse(ja[1].ToString());
		starPoint_3 = int.Parse(ja[2].ToString());
		
		float max = starPoint_3;
		float max_x = starFill.width;
		float x;
		
		float tmp;
		
		tmp = starPoint_1;
		// Maps a threshold onto the bar centred at 0: width 200 and thresholds 1000/2000/4000 give
		// x -50, 0 and 100, each then moved 5 left.
		x = -(max_x / 2)+((tmp/max)*max_x);
		star_1.transform.localPosition = new Vector3(x-5,26,0);
		
		tmp = starPoint_2;
		x = -(max_x / 2)+((tmp/max)*max_x);
		star_2.transform.localPosition = new Vector3(x-5,26,0);
		
		tmp = starPoint_3;
		x = -(max_x / 2)+((tmp/max)*max_x);
		star_3.transform.localPosition = new Vector3(x-5,26,0);
	}
	
	public void addScore(int count){
		score += count;
		// N0 adds group separators, e.g. 12345 becomes "12,345".
		scoreTxt.text = string.Format("{0:N0}", score);
		
		checkStar();		
	}
	
	public void addSkull(){
		getSkullCount++;
		
		getSkull.text = getSkullCount.ToString();
		
		Singleton<GPGS>.Instance.unlockAchievement(11,0);
	}
	
	public void addBugCount(){
		bugCount++;
	}
	/// <summary>
	/// Only refreshes the label and animation; the count shown is whatever addBugCount has reached.
	/// </summary>
	public void addBug(){
		missionTxt.text = bugCount.ToString()+"/"+Levels.ladybugCount.ToString();
		mode.animation.Play("BtnAnim");
	}
	
	public void checkMissionCount(int bubbleCount){
		missionTxt.text = bubbleCount.ToString();
	}
	
	public void setLimit(){
		
		limitCount--;
		
		if(limitCount <= 0){
			limitCount = 0;
		}
		manager.gameUI.gameLimit.text = limitCount.ToString();
	}
	
	public void startTimer(){
		// First tick after one second, then every second; CancelInvoke in stopTimer cancels all
		// pending Invokes on this component.
		InvokeRepeating("setTimer",1,1);
	}
	
	public void stopTimer(){
		CancelInvoke();
	}
	
	public void setTimer(){
		
		limitCount--;
		
		manager.gameUI.gameLimit.text = limitCount.ToString();
		
		if(limitCount <= 0){
			stopTimer();
			
			manager.continueType = 2;
			manager.loseCallback();
		}
		
		// At 60, 30 and 10 seconds left the matching sprite is shown and TimeAnim replays.
		if(limitCount == 60){
			
			timEffect.SetActive(true);
			timEffect.GetComponent<UISprite>().spriteName = "60s";
			timEffect.GetComponent<UISprite>().MakePixelPerfect();
			timEffect.animation.Play("TimeAnim");
		}
		
		if(limitCount == 30){
			
			timEffect.SetActive(true);
			timEffect.GetComponent<UISprite>().spriteName = "30s";
			timEffect.GetComponent<UISprite>().MakePixelPerfect();
			timEffect.animation.Play("TimeAnim");
		}
		
		if(limitCount == 10){
			
			timEffect.SetActive(true);
			timEffect.GetComponent<UISprite>().spriteName = "10s";
			timEffect.GetComponent<UISprite>().MakePixelPerfect();
			timEffect.animation.Play("TimeAnim");
		}
	}
	
	void checkStar(){
		// Each step needs the previous star, so one large gain can earn several stars in one call.
		if(starComplete == 0 && starPoint_1 <= score){
			starComplete = 1;
			star_1.spriteName = "star_1_fill";
			
			GameObject tmp = NGUITools.AddChild(star_1.gameObject, startEffect);
			
			tmp.transform.localPosition = new Vector3(0,0,0);
			tmp.transform.localEulerAngles = new Vector3(-90,0,0);
		}
		if(starComplete == 1 && starPoint_2 <= score){
			starComplete = 2;
			star_2.spriteName = "star_2_fill";
			
			GameObject tmp = NGUITools.AddChild(star_2.gameObject, startEffect);
			
			tmp.transform.localPosition = new Vector3(0,0,0);
			tmp.transform.localEulerAngles = new Vector3(-90,0,0);
		}
		if(starComplete == 2 && starPoint_3 <= score){
			starComplete = 3;
			star_3.spriteName = "star_3_fill";
			
			GameObject tmp = NGUITools.AddChild(star_3.gameObject, startEffect);
			
			tmp.transform.localPosition = new Vector3(0,0,0);
			tmp.transform.localEulerAngles = new Vector3(-90,0,0);
		}
		
		// Fraction of the third threshold, e.g. 3000 of 4000 gives 0.75.
		starFill.fillAmount = (float)score/starPoint_3;
	}
	
	public void addTimeBonus(){
		timeBonus += 300;
		timeBonusScoreTxt.text = "+"+timeBonus.ToString();
	}
	
	public void timeBonusMotion(){
		// Each call adds a new tween that moves the label onto the "score" child in half a second;
		// NGUI then calls timeBonusAdd by name.
		TweenPosition tw = timeBonusScoreTxt.gameObject.AddComponent<TweenPosition>();
		tw.from = timeBonusScoreTxt.transform.localPosition;		
		tw.to = this.transform.FindChild("score").localPosition;
		tw.duration = 0.5f;
		
		tw.eventReceiver = this.gameObject;
		tw.callWhenFinished = "timeBonusAdd";
		
		tw.enabled = true;
	}
	
	void timeBonusAdd(){
		timeBonusScoreTxt.enabled = false;
		
		// Goes through addScore, so the bonus can still earn stars.
		addScore(timeBonus);
		
		manager.panelDown();
	}
	
	// Update is called once per frame
	void Update () {
		
		
		
	}
}
