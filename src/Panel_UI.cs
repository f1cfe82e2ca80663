/*
 * Drives the top status bar. Update rewrites the heart, skull and ruby counts every frame, and
 * each second the heart timer text is taken from the menu manager's getFillTime. Its three buy
 * buttons open the shop on the matching tab: rubies on tab 1, hearts on tab 2 and skulls on tab 4.
 */
using UnityEngine;

public class Panel_UI : MonoBehaviour {

	public UILabel heartCount;
	public UILabel heartTime;
	public UILabel skullCount;
	public UILabel rubyCount;
	
	public MenuManager manager;
	public BattleManager battleManager;

	public GameObject[] resize;
	public GameObject[] repos;
	
	// Use this for initialization
	void Start () {
		if (manager != null) manager.resize (resize);
		if (manager != null) manager.repos (repos);

		// In battle, layout is adjusted only on narrow screens.
		if (battleManager != null && Vars.screenWid < 1f) battleManager.resize (resize);
		if (battleManager != null && Vars.screenWid < 1f) battleManager.repos (repos);

		// In battle, repos[2] to repos[4] are hidden, and on wide screens resize[0] is stretched
		// only horizontally by screenWid.
		if (battleManager != null) {
			repos[2].SetActive(false);
			repos[3].SetActive(false);
			repos[4].SetActive(false);

			if (Vars.screenWid > 1f) {
				resize[0].transform.localScale = new Vector3 (resize[0].transform.localScale.x * Vars.screenWid, resize[0].transform.localScale.y, 0f);
			}
		}
				
		// The heart timer runs only with a menu manager, because checkHeart calls
		// manager.getFillTime.
		if (manager != null) checkHeart ();
		
		if (manager != null) InvokeRepeating("checkHeart",1,1);
	}
	
	void checkHeart() {
		heartTime.text = manager.getFillTime();
	}
	
	// Update is called once per frame
	void Update () {
		heartCount.text = Vars.myHeart.ToString();
		skullCount.text = Vars.mySkull.ToString();
		rubyCount.text = Vars.myRuby.ToString();
	}
	
	/// <summary>
	/// Does nothing while buttons are globally disabled. It needs manager, selects the shop tab
	/// first and switches to the shop panel only if it is not already showing.
	/// </summary>
	void buyHeart () {

		if (!Vars.isBtnEnabled) return;

		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"), 0.3f);
		manager.shopPanel.GetComponent<Panel_Shop>().changeMenu(2);
		if (Vars.currentPanelName != PanelName.Shop) manager.changeMenu(PanelName.Shop);
	}

	void buySkull () {


		if (!Vars.isBtnEnabled) return;

		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"), 0.3f);
		manager.shopPanel.GetComponent<Panel_Shop>().changeMenu(4);
		if (Vars.currentPanelName != PanelName.Shop) manager.changeMenu(PanelName.Shop);
	}

	void buyRuby () {
		if (!Vars.isBtnEnabled) return;

		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"), 0.3f);
		Debug.Log("buyRuby");
		manager.shopPanel.GetComponent<Panel_Shop>().changeMenu(1);
		if (Vars.currentPanelName != PanelName.Shop) manager.changeMenu(PanelName.Shop);
	}
	
}
