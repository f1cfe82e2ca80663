/*
 * Runs the title screen. It loads shared data on first launch, scales the layout to the screen
 * width, signs in to Google Play and then animates the start button. The button stays off screen
 * at y 2000 until signComplete moves it to 0. That happens at once when already connected, or 15
 * seconds after a connect request.
 */
using UnityEngine;

public class TitleManager : MonoBehaviour {

	public UISprite startBtn;
	public UISprite loading;
	public GameObject[] resize;
	public GameObject[] repos;
	public UITexture all;

	private bool isExit;
	private int startBtnImgNum = 1;

	private void Awake(){
		// screenWid is 0 only before Vars has been loaded, so setup runs and the sound source is
		// created once.
		if( Vars.screenWid == 0 ){
			Singleton<LoadVars>.Instance.Init();
			GameObject soundSource = (GameObject)Instantiate (Resources.Load ("soundSource", typeof(GameObject)));
			soundSource.name = "soundSource";
		}
		all.enabled = false;
		if( Vars.countryCode.ToUpper().Contains("KR") ){
			all.enabled = true;
		}else{
			all.enabled = false;
		}
	}


	private void Start () {
		resizeObj(resize);
		reposObj(repos);
		// Elements 1 to 3 of resize also get their height scaled, so resize needs at least four
		// entries.
		resize[1].transform.localScale = new Vector3(resize[1].transform.localScale.x,resize[1].transform.localScale.y * Vars.screenWid, 0);
		resize[2].transform.localScale = new Vector3(resize[2].transform.localScale.x,resize[2].transform.localScale.y * Vars.screenWid, 0);
		resize[3].transform.localScale = new Vector3(resize[3].transform.localScale.x,resize[3].transform.localScale.y * Vars.screenWid, 0);
		Invoke ("googleLogin", 0.5f);
		Singleton<AudioManager>.Instance.PlayMusic(Vars.sound.getSnd("bgm_main"), 0.5f);
		startBtn.transform.localPosition = new Vector3(0, 2000, 0);
		loadingAni();
	}

	void googleLogin() {
		if( GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED ){
			signComplete();
		}else{
			SA_Singleton<GooglePlayConnection>.instance.connect();
			// On this branch signComplete is reached only through this timeout.
			Invoke("signTimeOut", 15.0f);
		}
	}

	void signTimeOut () {
		signComplete ();
	}

	public void resizeObj(GameObject[] obj){
		for( int i = 0 ; i < obj.Length ; i++ ){
			obj[i].transform.localScale = new Vector3(obj[i].transform.localScale.x * Vars.screenWid , obj[i].transform.localScale.y, 0);
		}
	}
	
	public void reposObj(GameObject[] obj){
		for( int i = 0 ; i < obj.Length ; i++ ){
			obj[i].transform.localPosition = new Vector3(obj[i].transform.localPosition.x * Vars.screenWid , obj[i].transform.localPosition.y, 0);
		}
	}

	void signComplete() {
		dataLoadEnd();
		startBtn.transform.localPosition = new Vector3(0, 0, 0);
	}
	void loadingAni () {
	}

	void gotoMain() {
		// Stops the pending timeout and the button animation before the scene changes.
		CancelInvoke ();
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"), 0.3F);
		Application.LoadLevel ("Main");
	}

	void Update () {
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			// The first Escape opens the exit panel and the second cancels it; exitCancel resets
			// the state.
			if( isExit ){
				GameObject.Find("Panel_Exit").SendMessage("cancel");
			}else{
				isExit = true;
				GameObject.Find("Panel_Exit").SendMessage("init");
			}
		}
	}

	void exitCancel () {
		isExit = false;
	}

	void dataLoadEnd () {
		startBtnAni();
	}
	void startBtnAni () {
		startBtn.spriteName =  "but_23_" + startBtnImgNum;
		startBtnImgNum ++;
		// Frames 1 to 10 play 0.1 seconds apart. After frame 10 the count wraps to 1 and the loop
		// waits 2 seconds before starting again.
		if( startBtnImgNum == 11){
			startBtnImgNum = 1;
			Invoke("startBtnAni", 2f);
		}
		else{
			Invoke("startBtnAni", 0.1f);
		}
	}
}
