/*
 * Runs the roulette. Vars.dailyEvent holds the stored result, and 0 means none yet. The first tap
 * spins the wheel and Update speeds it up each frame; the second tap slows it down. When the speed
 * falls below zero, the wheel's z angle picks one of eight 45-degree sectors. That sector's prize
 * is granted and saved, and its number is stored as dailyEvent. With a stored result, init only
 * shows it on a greyed wheel.
 */
using UnityEngine;

public class Panel_Roulette : MonoBehaviour {
	public MenuManager manager;
	
	public GameObject spinBtn;
	public GameObject result;
	public GameObject closeBtn;
	
	public UISprite spinPanel;
	
	public UISprite spinTxtImg;
	public UILabel spinTxt;
	
	
	public UILabel resultTxt;
	
	/// <summary>
	/// isStart is the accelerating phase, isStop the slowing one.
	/// </summary>
	bool isStart;
	bool isStop;
	
	public GameObject[] resize;
	/// <summary>
	/// Degrees turned since the last slot sound; a sound plays every 120.
	/// </summary>
	float sndTime;
	/// <summary>
	/// Degrees added to the wheel's z angle each frame.
	/// </summary>
	float vec = 2;
	
	void Awake(){
		if(Vars.screenWid < 1){
			this.transform.FindChild("Panel").localScale = new Vector3(Vars.screenWid,Vars.screenWid,0);
		}
	}
	
	// Use this for initialization
	void Start () {
		manager.resize(resize);
		this.transform.localPosition = new Vector3(3000,0,0);
		
		result.SetActive(false);
		
		
		init();
	}

	void init(){
		// A stored result hides the spin button and shows the same sprite and text that Update
		// gave when it was won.
		if(Vars.dailyEvent !=0){
			spinBtn.SetActive(false);
			result.SetActive(true);
			spinPanel.color = new Color(0.5f,0.5f,0.5f);
			
			result.animation.Play("Roulette_Result");
			
			//1 잭팟
			//2 가이드
			//3 레인보우
			//4 파이어
			//5 폭탄
			//6 골드 1개
			//7 하츠 1개
			//8 골드 5개
		
			if(Vars.dailyEvent == 1){
				result.GetComponent<UISprite>().spriteName = "jackpot";
				resultTxt.text = "+1";
			}else if(Vars.dailyEvent == 2){
				result.GetComponent<UISprite>().spriteName = "bubble_item_0";
				resultTxt.text = "+1";
			}else if(Vars.dailyEvent == 3){
				result.GetComponent<UISprite>().spriteName = "bubble_item_1";
				resultTxt.text = "+1";
			}else if(Vars.dailyEvent == 4){
				result.GetComponent<UISprite>().spriteName = "bubble_item_2";
				resultTxt.text = "+1";
			}else if(Vars.dailyEvent == 5){
				result.GetComponent<UISprite>().spriteName = "bubble_item_3";
				resultTxt.text = "+1";
			}else if(Vars.dailyEvent == 6){		
				result.GetComponent<UISprite>().spriteName = "bubble_gold";
				resultTxt.text = "+1";
			}else if(Vars.dailyEvent == 7){
				result.GetComponent<UISprite>().spriteName = "bubble_heart_sm";
				resultTxt.text = "+1";
			}else if(Vars.dailyEvent == 8){		
				result.GetComponent<UISprite>().spriteName = "bubble_gold";
				resultTxt.text = "+5";
			}
			
			
			manager.sideMenu.isRoullet = false;
			manager.sideMenu.hideNew();
			
		}else{
			manager.sideMenu.isRoullet = true;
			manager.sideMenu.viewNew();
		}
	}
	
	void btnClick(GameObject obj){
		
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"),0.3f);
		
		// Buttons stay disabled until Update shows the result.
		Vars.isBtnEnabled = false;
		if(isStart){
			spinBtn.SetActive(false);
			isStart = false;
			isStop = true;
			
			Invoke("changeBg2",1);
		}else{
			// Starts from angle 0 at speed 3; the spin button returns as STOP after 1.5 seconds.
			spinPanel.transform.localEulerAngles = new Vector3(0,0,0);
			vec = 3;
			isStart = true;
			spinBtn.SetActive(false);
			
			Invoke("changeBg",1.5f);
			Invoke("changeBtn",1.5f);
			closeBtn.SetActive(false);
		}
		
	}
	
	void changeBtn(){
		spinBtn.SetActive(true);
		spinTxtImg.spriteName = string.Empty;
		spinTxt.text = "STOP";
	}
	
	void changeBg(){
		spinPanel.spriteName = "roulette_2";
	}
	
	void changeBg2(){
		spinPanel.spriteName = "roulette_1";
	}
	
	void Update () {
		if(isStart){
			// Speed grows 0.233 per frame up to 25, about 95 frames from 3.
			if(vec < 25){
				vec += 0.233f;
			}		
			spinPanel.transform.localEulerAngles += new Vector3(0,0,vec);
			
			sndTime += vec;
			
			if(sndTime > 120){
				sndTime = 0;
				Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_slot"),1);
			}
		}
		
		if(isStop){
			// Slows by 0.193 per frame, about 130 frames from 25, still playing a sound every 120
			// degrees.
			if(vec > 0){
				
				sndTime -=vec;
				if(sndTime <0 ){
					sndTime = 120;
					Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_slot"),1);
				}
				
				vec -= 0.193f;
				spinPanel.transform.localEulerAngles += new Vector3(0,0,vec);
			}
			if(vec < 0){
				isStart = false;
				isStop = false;
				
				// Unity reports z between 0 and 360, so the eight ranges cover every angle, e.g.
				// 200 lands in the fifth.
				float rot = spinPanel.transform.localEulerAngles.z;
				//1 잭팟
				//2 가이드
				//3 레인보우
				//4 파이어
				//5 폭탄
				//6 골드 1개
				//7 하츠 1개
				//8 골드 5개
				int num = 0;
				result.SetActive(true);
				if(rot >= 0 && rot < 45){//잭팟
					num = 1;
					Vars.myItem_0 += 1;
					Vars.myItem_1 += 1;
					Vars.myItem_2 += 1;
					Vars.myItem_3 += 1;
					
					PlayerPrefs.SetInt("myItem_0",Vars.myItem_0);
					PlayerPrefs.SetInt("myItem_1",Vars.myItem_1);
					PlayerPrefs.SetInt("myItem_2",Vars.myItem_2);
					PlayerPrefs.SetInt("myItem_3",Vars.myItem_3);
					
					result.GetComponent<UISprite>().spriteName = "jackpot";
					resultTxt.text = "+1";
				}else if(rot >= 45 && rot < 90){//가이드
					num = 2;
					Vars.myItem_0 += 1;
					PlayerPrefs.SetInt("myItem_0",Vars.myItem_0);
					
					result.GetComponent<UISprite>().spriteName = "bubble_item_0";
					resultTxt.text = "+1";
				}else if(rot >= 90 && rot < 135){//레인보우
					num = 3;
					Vars.myItem_1 += 1;
					PlayerPrefs.SetInt("myItem_1",Vars.myItem_1);
					
					result.GetComponent<UISprite>().spriteName = "bubble_item_1";
					resultTxt.text = "+1";
				}else if(rot >= 135 && rot < 180){//파이어
					num = 4;
					Vars.myItem_2 += 1;
					PlayerPrefs.SetInt("myItem_2",Vars.myItem_2);
					
					result.GetComponent<UISprite>().spriteName = "bubble_item_2";
					resultTxt.text = "+1";
				}else if(rot >= 180 && rot < 225){//폭탄
					num = 5;
					Vars.myItem_3 += 1;
					PlayerPrefs.SetInt("myItem_3",Vars.myItem_3);
					
					result.GetComponent<UISprite>().spriteName = "bubble_item_3";
					resultTxt.text = "+1";
				}else if(rot >= 225 && rot < 270){//골드1개
					num = 6;
					Vars.myRuby += 1;
					PlayerPrefs.SetInt("myRuby",Vars.myRuby);
					
					result.GetComponent<UISprite>().spriteName = "bubble_gold";
					resultTxt.text = "+1";
				}else if(rot >= 270 && rot < 315){//하츠1개
					num = 7;
					Vars.myHeart+=1;
					PlayerPrefs.SetInt("myHeart",Vars.myHeart);
					
					result.GetComponent<UISprite>().spriteName = "bubble_heart_sm";
					resultTxt.text = "+1";
					
				}else if(rot >= 315 && rot < 360){//골드5개
					num = 8;
					Vars.myRuby += 5;
					PlayerPrefs.SetInt("myRuby",Vars.myRuby);
					
					result.GetComponent<UISprite>().spriteName = "bubble_gold";
					resultTxt.text = "+5";
				}
				spinPanel.color = new Color(0.5f,0.5f,0.5f);
				
				// Saving the sector number makes init show this result and keep the spin button
				// hidden.
				Vars.dailyEvent = num;
				Debug.Log("dailyEvent : "+num);
				PlayerPrefs.SetInt("dailyEvent",Vars.dailyEvent);
				
				
				manager.sideMenu.isRoullet = false;
				manager.sideMenu.hideNew();
				closeBtn.SetActive(true);
				
				Vars.isBtnEnabled = true;
				
				result.animation.Play("Roulette_Result");
				
				
				
				Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_star_1"),1);
			}
			
		}
	}
	void close(){
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"),0.3f);
		manager.changeMenu(PanelName.Map);
	}
	
	void hide(){
		this.transform.localPosition = new Vector3(3000,0,0);
	}
	/// <summary>
	/// Parks the panel offscreen and hands over to the manager's panelUp.
	/// </summary>
	void downMotionEnd(){
		this.transform.localPosition = new Vector3(3000,0,0);
		manager.panelUp();
	}
}
