/*
 * Opens an enlarged strip of friend icons for one stage. init clears earlier icons and scales the
 * panel to Vars.screenWid on its first call only. It then adds one FriendIcon per player id, 130
 * units apart. Update destroys the popup when a tap lands outside its band under the stage icon.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendBigList : MonoBehaviour {

	public GameObject scroll;
	public GameObject friendPrefab;
	public GameObject txtBg;
	public GameObject closeBtn;
	
	public UITexture bg;
	public UILabel stageTxt;

	private MenuManager manager;
	private int stageNum;
	private bool isResized;


	public void init (List<string> ids, int stage, float xp) {
		foreach (Transform child in scroll.transform) {
			Destroy(child.gameObject);
		}
		// The background and the close button are fitted to the screen on the first call only.
		if (!isResized) bg.width = (int) (bg.width * Vars.screenWid);
		// stage is zero-based; the label and the later icon lookup in Update use the one-based
		// number.
		stageNum = stage + 1;
		stageTxt.text = "LEVEL " + stageNum;
		if (!isResized) closeBtn.transform.localPosition = new Vector3(closeBtn.transform.localPosition.x * Vars.screenWid, closeBtn.transform.localPosition.y, 0);
		isResized = true;
		manager = GameObject.Find ("MenuManager").GetComponent<MenuManager> ();
		// The clip width follows the screen scale, so screenWid 1 gives 734.
		scroll.GetComponent<UIPanel> ().baseClipRegion = new Vector4 (0, 0, 734 * Vars.screenWid, 200);
		float iconXp = -300 * Vars.screenWid;
		for (int i = 0; i < ids.Count; i++) {
			GooglePlayerTemplate player =  SA_Singleton<GooglePlayManager>.instance.GetPlayerById( ids[i] );
			GameObject bigIcon = NGUITools.AddChild (scroll, friendPrefab);
			bigIcon.name = "Friend_Big";
			// With screenWid 1 the icons sit at x -300, -170, -40 and so on.
			bigIcon.transform.localPosition = new Vector3 (iconXp+ (i*130), 94, 0);
			bigIcon.transform.localScale = new Vector3 (1f, 1f, 1);

			if(player.hasIconImage){	
				bigIcon.GetComponent<FriendIcon>().loadImg(player.iconImageUrl, player.playerId, 0);
			}else{
				int	randNum = int.Parse ( player.playerId.Substring (player.playerId.Length-6, 6) ) % 23;
				// Picks one of manager.randomIcons by the last six id digits modulo 23, an index
				// from 0 to 22.
				bigIcon.GetComponent<FriendIcon>().loadRandomImg(manager.randomIcons[randNum], player.playerId, 0);
			}
			bigIcon.GetComponent<FriendIcon>().setName(player.name);
			// Turned off so that these copied icons do not react to clicks.
			bigIcon.GetComponent<UIButtonMessage>().enabled = false;
		}
	}



	void Update () {
		if (Input.GetMouseButtonDown (0)) {
			Finger finger = new Finger();
			finger.x = Input.mousePosition.x;
			finger.y = Input.mousePosition.y;

			// Converts the tap height to a 1280-high UI space centred on the screen: on a
			// 1920-pixel screen a tap at 1440 gives 480 × 1280/1920 = 320.
			float posY = (finger.y-Screen.height/2) * (1280 / (float)Screen.height);
			float thisIconY = manager.getIconPosition(stageNum).y + manager.scroll.transform.localPosition.y;
			// The popup survives only taps between 90 and 300 units below the stage icon, with the
			// scroll offset included.
			if( posY > (thisIconY-90) || posY < (thisIconY-300)){
				Destroy(gameObject);
			}
		}
	}
	void close () {
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"), 0.3F);
		Destroy(gameObject);
	}
}
