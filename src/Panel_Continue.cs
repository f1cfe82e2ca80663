using UnityEngine;

/// <summary>
/// Continue offer after running out of moves (1), time (2) or a bomb (3). Parked off screen at x
/// -3000 like Panel_notEnough; the chosen way on runs in hidePopup, after Exit_Out.
/// </summary>
public class Panel_Continue : MonoBehaviour {
	public GameManager manager;
	public GameObject popup;
	public UISprite img;
	public UILabel costTxt;
	public UILabel[] labels;

	/// <summary>
	/// Rubies for one continue: the price of a full heart refill, the cost of playing the level again.
	/// </summary>
	int cost = 10;
	string nextStep;

	void Start(){
		if(Vars.fontManager!=null){
			Vars.fontManager.getFont(labels);
			labels[0].text=Vars.fontManager.rang["continue"];
		}
		transform.localPosition=new Vector3(-3000,0,0);
	}

	public void setContinue(int continueType){
		transform.localPosition=new Vector3(0,0,0);
		if(continueType==1) img.spriteName="mode_4";
		if(continueType==2) img.spriteName="mode_1";
		if(continueType==3) img.spriteName="bomb_bubble_1";
		if(Vars.fontManager!=null) labels[1].text=Vars.fontManager.rang["continueScript_"+continueType];
		costTxt.text=cost.ToString();
		popup.animation.Play("Exit_In");
	}

	void yes(){
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"),0.3f);
		if(Vars.myRuby>=cost){
			Vars.myRuby-=cost;
			PlayerPrefs.SetInt("myRuby",Vars.myRuby);
			close("continue");
		}else{
			close("notEnough");
		}
	}

	void no(){
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"),0.3f);
		close("lose");
	}

	void close(string step){
		nextStep=step;
		popup.animation.Play("Exit_Out");
		Invoke("hidePopup",0.3f);
	}

	void hidePopup(){
		transform.localPosition=new Vector3(-3000,0,0);
		if(nextStep=="continue"){
			manager.continueGame();
		}else if(nextStep=="notEnough"){
			// Closing the not-enough popup, or coming back from the shop, offers the continue again.
			manager.notEnoughRuby();
		}else{
			// With continueType 0, loseCallback takes the ordinary way to the lose panel.
			manager.continueType=0;
			manager.gameEnd=false;
			manager.loseCallback();
		}
	}
}
