/*
 * Shows the result of a battle and handles what follows it. win1, win2 and lose update and save
 * the win, loss and point totals, then refresh both this panel and manager.myIcon. exit slides the
 * panel away, and downMotionEnd leaves the room. A rematch starts only when rematchCount reaches
 * 2, one step from the local replay and one from reMatch. The grid and guest panel are then reset
 * and this player's data is sent again.
 */
using UnityEngine;
using System.Collections;

public class Panel_BattleGameEnd : MonoBehaviour {

	public BattleManager manager;

	public UILabel resultTxt;
	public UISprite replayBtn;
	public UISprite closeBtn;
	public UISprite winLose;
	public GameObject requestRematch;
	int rematchCount = 0;

	public UISprite flag;
	public UITexture icon;
	public UILabel playerName;
	public UILabel point;
	public UILabel addPoint;

	void Start () {
		// Parked off screen until it is shown.
		transform.localPosition = new Vector3(-1500, 0, 0);
		setMyProfile ();
	}

	void Update () {
	}

	void outGuest () {
		// outGuest greys out and disables replay; resetGuest undoes that and hides the rematch
		// request.
		replayBtn.alpha = 0.5f;
		replayBtn.GetComponent<BoxCollider> ().enabled = false;
	}
	void resetGuest () {
		replayBtn.alpha = 1f;
		replayBtn.GetComponent<BoxCollider> ().enabled = true;
		requestRematch.SetActive (false);
	}

	void win2 () {
		rematchCount = 0;
		replayBtn.GetComponent<BoxCollider> ().enabled = true;
		resultTxt.text = "WIN";
		winLose.spriteName =  "text_22";
		winLose.MakePixelPerfect ();
		winLose.transform.localScale = new Vector3(1.2f, 1.2f, 1);
		Vars.win ++;
		Vars.point += 2;
		PlayerPrefs.SetInt ("win", Vars.win);
		PlayerPrefs.SetInt ("point", Vars.point);
		// Only a win submits a score; lose just stores its count locally.
		Singleton<GPGS>.Instance.submitBattleScore ();
		setMyScore();
		addPoint.text = "+2";
	}
	void win1 () {
		rematchCount = 0;
		replayBtn.GetComponent<BoxCollider> ().enabled = true;
		resultTxt.text = "WIN";
		winLose.spriteName =  "text_22";
		winLose.MakePixelPerfect ();
		winLose.transform.localScale = new Vector3(1.2f, 1.2f, 1);
		Vars.win ++;
		Vars.point ++;

		PlayerPrefs.SetInt ("win", Vars.win);
		PlayerPrefs.SetInt ("point", Vars.point);
		Singleton<GPGS>.Instance.submitBattleScore ();
		setMyScore();
		addPoint.text = "+1";
	}
	void lose () {
		rematchCount = 0;
		replayBtn.GetComponent<BoxCollider> ().enabled = true;
		resultTxt.text = "LOSE";
		winLose.spriteName =  "text_23";
		winLose.MakePixelPerfect ();
		winLose.transform.localScale = new Vector3(1.2f, 1.2f, 1);
		Vars.lose ++;
		PlayerPrefs.SetInt ("lose", Vars.lose);
		setMyScore();
		addPoint.text = string.Empty;
	}

	void setMyScore(){
		manager.myIcon.win.text = Vars.win.ToString();
		manager.myIcon.lose.text = Vars.lose.ToString();
		manager.myIcon.point.text = Vars.point.ToString();
		point.text = "P." + Vars.point.ToString();
	}
	void exit () {
		rematchCount = 0;
		replayBtn.GetComponent<BoxCollider> ().enabled = true;
		animation.Play ("PanelDown");
	}

	void replay () {
		rematchCount ++;
		manager.revenge ();
		// Replay is disabled after one press, so one player cannot supply both steps of
		// rematchCount.
		replayBtn.GetComponent<BoxCollider> ().enabled = false;
		// This press makes 2 when the opponent's request came first; only this path also shows the
		// loading panel.
		if (rematchCount == 2) {
			transform.localPosition = new Vector3(0, -2000, 0);
			manager.resetGrid ();
			manager.guestPanel.init ();
			manager.sendMyData();
			manager.loading.SetActive(true);
		}
	}

	void reMatch (){
		rematchCount ++;
		requestRematch.SetActive (true);
		if (rematchCount == 2) {
			transform.localPosition = new Vector3(0, -2000, 0);
			manager.resetGrid ();
			manager.guestPanel.init ();
			// Reached when the local replay came first.
			manager.sendMyData();
		}
	}

	public void downMotionEnd () {
		manager.leaveRoom ();
	}
	void setMyProfile () {
		GooglePlayerTemplate player = SA_Singleton<GooglePlayManager>.instance.GetPlayerById (SA_Singleton<GooglePlayManager>.instance.player.playerId);
		if (player == null) 
			return;
		if (player.hasIconImage) {
			StartCoroutine (loadImg (player.iconImageUrl));
		} else {
			// The stock icon index is the last six id digits modulo 23, giving unknown_0 to
			// unknown_22.
			int	iconRandNum = int.Parse ( player.playerId.Substring (player.playerId.Length-6, 6) ) % 23;
			icon.mainTexture = (Texture)Resources.Load("icon/unknown_" + iconRandNum , typeof(Texture));
		}
		playerName.text = player.name;
		flag.spriteName = getCountryCode().ToLower() + "-hd";
	}
	IEnumerator loadImg(string url) {
		WWW www = new WWW(url);
		yield return www;
		icon.mainTexture = www.texture;
		www.Dispose();
	}

	string getCountryCode () {
		using(AndroidJavaClass cls_Locale = new AndroidJavaClass("java.util.Locale")) {
			using(AndroidJavaObject obj_Locale = cls_Locale.CallStatic<AndroidJavaObject>("getDefault")) {
				// Reads the Android default locale, so this runs only on Android; a country such
				// as "KR" becomes the sprite kr-hd.
				return obj_Locale.Call<string>("getCountry");
			}
		}
	}
}
