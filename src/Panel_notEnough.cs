/*
 * A popup that tells the player they lack rubies, skulls or hearts, and can route them to the
 * matching shop tab. It waits off screen at x=-3000 until init moves it to the origin, fills the
 * sprite and three labels for the kind, and plays Exit_In. close plays a click, plays Exit_Out and
 * runs each shop route whose keyword is in the kind. Both close paths call hidePopup 0.3 s later,
 * which notifies whichever manager is set and parks the panel again. isBuyRuby carries state from
 * the ruby route into hidePopup.
 */
using UnityEngine;
using LitJson;
using System;

public class Panel_notEnough : MonoBehaviour {
	public MenuManager manager;
	public GameManager gameManager;
	public UISprite img;
	public UILabel title;
	public UILabel discript;
	public UILabel btnTxt;
	public GameObject popup;
	public GameObject[] resize;
	public GameObject[] repos;
	public UILabel[] labels;
	/// <summary>
	/// Set by buyRuby and read by hidePopup. When it is true, the loseCallback branch for the game
	/// scene is skipped.
	/// </summary>
	bool isBuyRuby;
	string menuKind="null";
	
	void Start(){
		if(Vars.fontManager!=null){
			Vars.fontManager.getFont(labels);	
		}
		if(manager!=null) manager.resize(resize);
		if(manager!=null) manager.repos(repos);
		
		if(gameManager!=null) gameManager.resize(resize);
		if(gameManager!=null) gameManager.repos(repos);
		transform.localPosition=new Vector3(-3000,0,0);
	}
	
	/// <summary>
	/// The kind is matched with Contains, so "ruby", "skull" or "heart" anywhere in kind selects it.
	/// Any other value leaves the previous sprite and texts in place.
	/// </summary>
	public void init(string kind){

		// Reset on every open so a ruby route taken on an earlier popup does not affect this one.
		isBuyRuby=false;
		menuKind=kind;
		transform.localPosition=new Vector3(0,0,0);
		if (menuKind.Contains("ruby")) {
			img.spriteName="bubble_rubyl_big";
			labels[0].text=Vars.fontManager.rang["notEnough"];
			labels[1].text=Vars.fontManager.rang["notScript"];
			labels[2].text=Vars.fontManager.rang["notbuygold"];
			
		} else if (menuKind.Contains("skull")) {
			img.spriteName="bubble_skull_big";
			labels[0].text=Vars.fontManager.rang["notEnoughSkull"];
			labels[1].text=Vars.fontManager.rang["notScriptSkull"];
			labels[2].text=Vars.fontManager.rang["buySkull"];
			
		} else if (menuKind.Contains("heart")) {
			img.spriteName="bubble_heart_big";
			labels[0].text=Vars.fontManager.rang["notEnoughHeart"];
			labels[1].text=Vars.fontManager.rang["notScriptHeart"];
			labels[2].text=Vars.fontManager.rang["notbuygoldHeart"];
		} 
		popup.animation.Play("Exit_In");
	}
	
	public void close(){
		
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"),0.3f);
		
		popup.animation.Play("Exit_Out");
		// Each check is separate, so a kind containing two keywords runs both shop routes.
		if (menuKind.Contains("ruby")) {
			buyRuby();
		}
		if (menuKind.Contains("skull")) {
			buySkull();
		}
		if (menuKind.Contains("heart")) {
			buyHeart();
		}
		// Delays hiding by 0.3 s so Exit_Out can play before the panel is moved off screen.
		Invoke("hidePopup",0.3f);
	}
	
	public void closeWithOutBtn(){
		popup.animation.Play("Exit_Out");
		Invoke("hidePopup",0.3f);
	}
	
	void hidePopup(){
		
		if(manager!=null){
			manager.closeNotEnough();	
		}
		if(gameManager!=null){
			gameManager.closeNotEnough();
			// Runs only in the game scene, with a nonzero continueType, when the ruby route was
			// not taken. That covers closeWithOutBtn and the skull or heart routes.
			if(gameManager.continueType!=0 && !isBuyRuby){
				gameManager.gameEnd=false;
				gameManager.loseCallback();
			}
		}
		transform.localPosition=new Vector3(-3000,0,0);
	}
	
	void buyHeart(){
		if(!Vars.isBtnEnabled) return;
		if(manager!=null){
			// Shop tab 2 is selected even when the shop is already showing. The panel switch below
			// is skipped in that case.
			manager.shopPanel.GetComponent<Panel_Shop>().changeMenu(2);
		}
		if(Vars.currentPanelName!=PanelName.Shop && manager!=null)
			manager.changeMenu(PanelName.Shop);
		
	}
	
	void buySkull(){
		if(!Vars.isBtnEnabled) return;
		if(manager!=null){
			manager.shopPanel.GetComponent<Panel_Shop>().changeMenu(4);
		}
		if(Vars.currentPanelName!=PanelName.Shop && manager!=null)
			manager.changeMenu(PanelName.Shop);
	}
	
	void buyRuby(){
		// Set before the isBtnEnabled check, so loseCallback is skipped even when the button does
		// nothing.
		isBuyRuby=true;
		if(!Vars.isBtnEnabled) return;
		
		if(manager!=null){
			manager.shopPanel.GetComponent<Panel_Shop>().changeMenu(1);
			if(Vars.currentPanelName!=PanelName.Shop && manager!=null)
				manager.changeMenu(PanelName.Shop);
		}else if(gameManager!=null){
			gameManager.buyRuby();
		}
	}
	
	void cancel(){
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"),0.3f);
		closeWithOutBtn();
	}
}
