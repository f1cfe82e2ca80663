/*
 * Drives the bottom option menu: a button slides out a panel with music and sound toggles, info,
 * store, save and test-mode entries. The Update countdown held in outTime closes the panel 5
 * seconds after it opens or after the last toggle. Update also shows the cloud button only while a
 * Google Play connection is up and dims the test label outside test mode.
 */
using UnityEngine;

public class Panel_UI_Bottom : MonoBehaviour {

	public MenuManager manager;
	public GameManager gameManager;
 	public BattleManager battleManager;

	public GameObject blackBG;
	public GameObject optionPanel;

	public GameObject bgmBtn;
	public GameObject sndBtn;
	public GameObject cloudBtn;

	private float outTime;

	public GameObject[] resize;
	public GameObject[] repos;

	public bool isOptionOpen;

	public UILabel testLabel;

	// Use this for initialization
	void Start () {
		if (manager != null) manager.resize (resize);
		if (manager != null) manager.repos (repos);
		if (gameManager != null && Vars.screenWid < 1f) gameManager.repos (repos);
		if (battleManager != null && Vars.screenWid < 1f) battleManager.repos (repos);

		if (Vars.screenWid < 1f) {
			// Without a menu manager on a narrow screen, repos[0]'s y is scaled and nudged up by
			// 5, so y -300 with screenWid 0.8 becomes -235.
			if (manager == null) repos[0].transform.localPosition = new Vector3(repos[0].transform.localPosition.x, repos[0].transform.localPosition.y * Vars.screenWid + 5, 0);
		}
		
		blackBG.SetActive(false);
		// The option panel starts at zero scale and becomes visible only through its open
		// animation.
		optionPanel.transform.localScale = new Vector3(0f,0f,0f);
		
		checkSnd();
	}
	
	void checkSnd() {
		// PlayerPrefs.GetInt returns 0 for a missing key, so first launch reads both settings as
		// 0, which shows both buttons.
		Vars.bgm = PlayerPrefs.GetInt("bgm");
		Vars.snd = PlayerPrefs.GetInt("snd");
		
		if (Vars.bgm == 0) bgmBtn.SetActive(true);
		else bgmBtn.SetActive(false);
		
		if (Vars.snd == 0) sndBtn.SetActive(true);
		else sndBtn.SetActive(false);
	}
	
	void openOption (GameObject obj) {
		// Ignored once the game has ended.
		if (gameManager != null && gameManager.gameEnd) return;
		
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"), 0.3f);
		obj.animation.Play("BtnAnim");
		if (! isOptionOpen) optionIn();
		else optionOut();
	}

	void optionIn() {
		if (isOptionOpen) return;
		// Starts the 5-second auto-close countdown that Update runs down.
		outTime = 5;
		isOptionOpen = true;
		blackBG.SetActive(true);
		optionPanel.animation.Play("option_In");
		if (gameManager != null) gameManager.openOption();
	}
	
	public void optionOut () {
		if (! isOptionOpen) return;
		
		// Zeroing outTime stops Update from calling optionOut again.
		outTime = 0;
		blackBG.SetActive(false);
		optionPanel.animation.Play("option_Out");
		if (gameManager != null) gameManager.optionClose();
		// isOptionOpen stays true for the 0.3-second out animation, so a click during that time
		// calls optionOut again rather than reopening the panel.
		Invoke("optionClose",0.3f);
	}
	
	void optionClose() {
		isOptionOpen = false;
	}
	
	void menuClick(GameObject obj) {
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"), 0.3f);
		// The entry number is the fifth character of the clicked object's name.
		int num = int.Parse(obj.name.Substring(4,1));

		if (num == 1) setBgm();
		if (num == 2) setSnd();
		if (num == 3) {
			if (manager != null) manager.changeMenu(PanelName.Info);
			if (gameManager != null) gameManager.gamePause();
			if (battleManager != null) battleManager.pause();
			optionOut();
		}
		if (num == 4) {
			SA_Singleton<AndroidGoogleAnalytics>.instance.SendEvent("CallShop", Singleton<GPGS>.Instance.countryCode, Vars.clearStage.ToString(), 1);
			Application.OpenURL("https://play.google.com/store/apps/dev?id=0000000000000000000");
		}
		// Entry 5 assumes manager is assigned.
		if (num == 5) manager.saveData();
		if (num == 6) {
			// Test mode can always be switched off, but it can be switched on only in a debug
			// build.
			if (Vars.test) Vars.test = false;
			else if (Debug.isDebugBuild) Vars.test = true;
		}
	}
	
	/// <summary>
	/// Flips the stored music flag between 0 and 1, shows its button only at 0, saves the flag and
	/// restarts the auto-close countdown.
	/// </summary>
	void setBgm() {
		outTime = 5;
		if (Vars.bgm == 0) {
			Vars.bgm = 1;
			bgmBtn.SetActive(false);
		} else {
			Vars.bgm = 0;
			bgmBtn.SetActive(true);
		}
		PlayerPrefs.SetInt("bgm", Vars.bgm);
	}

	void setSnd() {
		outTime = 5;
		if (Vars.snd == 0) {
			Vars.snd = 1;
			sndBtn.SetActive(false);

		} else {
			Vars.snd = 0;
			sndBtn.SetActive(true);
		}
		PlayerPrefs.SetInt("snd", Vars.snd);
	}

	// Update is called once per frame
	void Update () {
		// Counts down only while positive, so the panel closes once when the countdown crosses
		// zero.
		if (outTime > 0) {
			outTime -= Time.deltaTime;
			if (outTime <= 0) optionOut();
		}

		if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED) {
			if (cloudBtn != null) cloudBtn.SetActive(true);
		} else {
			if (cloudBtn != null) cloudBtn.SetActive(false);
		}

		if (Vars.test) {
			if (testLabel != null) testLabel.alpha = 1f;
		} else {
			if (testLabel != null) testLabel.alpha = 0.3f;
		}
	}
}
