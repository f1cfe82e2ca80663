/*
 * Runs a four-tab shop (rubies, hearts, items, skulls) and keeps the heart-regeneration timer up
 * to date. Ruby and item purchases show a loading panel and go through in-app billing; in test
 * mode the matching *Complete method runs after 3 seconds instead, credits the Vars counters and
 * saves them to PlayerPrefs. Heart and skull purchases spend rubies on the spot. The button index
 * parsed in each buy handler is kept in a field so the later completion step knows what to credit.
 * Panels are shown by moving them to the local origin and hidden by moving them far off screen,
 * and checkHeart runs every second through getFillTime, Convert_TimeText and getChargeHeartCount
 * to add regenerated hearts.
 */
using UnityEngine;

public class Panel_Shop : MonoBehaviour {

	public MenuManager manager;
	public GameManager gameManager;

	public GameObject rubyPanel;
	public GameObject heartPanel;
	public GameObject itemPanel;
	public GameObject skullPanel;
	public GameObject loadingPanel;

	public GameObject completePanel;
	public GameObject completePopup;
	public GameObject failedPanel;
	public GameObject failedPopup;

	public int menuNum = 1;

	public UISprite[] btns;
	public UISprite[] btnIcons;
	public GameObject[] resize;
	public GameObject[] repos;
	public UILabel[] labels;
	public UILabel[] goldTxt;
	public UILabel[] itemTxt;

	private int buyRubyNum;

	public GameObject fillHeartBtn;
	public GameObject maxHeartBtn;
	public UILabel heartCount;
	public UILabel fillHeartTime;
	public UISprite heartBar;
	
	private int buyItemNum;
	private int buySkullNum;
	
	public bool isBuyComplete;
	public bool isBuyFailed;

	/// <summary>
	/// Only on narrow screens (screenWid below 1): the frame is scaled by 1.2 × screenWid and each
	/// tab panel by screenWid, so a width of 0.8 gives 0.96 and 0.8. The z scale is set to 0.
	/// </summary>
	void IPHONE_5_Size() {
		if (Vars.screenWid < 1f) {
			transform.FindChild("frame").localScale = new Vector3(1.2f * Vars.screenWid, 1.2f * Vars.screenWid, 0);
			rubyPanel.transform.localScale = new Vector3(Vars.screenWid, Vars.screenWid, 0);
			heartPanel.transform.localScale = new Vector3(Vars.screenWid, Vars.screenWid, 0);
			itemPanel.transform.localScale = new Vector3(Vars.screenWid, Vars.screenWid, 0);
			skullPanel.transform.localScale = new Vector3(Vars.screenWid, Vars.screenWid, 0);
		}
	}
	// Use this for initialization
	void Start () {	
		// Expects labels[0] to labels[5] to exist; each takes its text from a localized string
		// table looked up by key.
		if (Vars.fontManager != null) {		
			Vars.fontManager.getFont(labels);  
			labels[0].text = Vars.fontManager.rang["refill"];
			labels[1].text = Vars.fontManager.rang["max"] + " +1";
			labels[2].text = Vars.fontManager.rang["buycomplete"];
			labels[3].text = Vars.fontManager.rang["confirmok"];
			labels[4].text = Vars.fontManager.rang["buyfailed"];
			labels[5].text = Vars.fontManager.rang["confirmok"];
		}

		IPHONE_5_Size();
		
		if (manager != null) manager.resize (resize);
		if (manager != null) manager.repos (repos);
		if (gameManager != null) gameManager.resize (resize);
		if (gameManager != null) gameManager.repos (repos);
		
		// Parks the shop off screen at x 5000 until something moves it into view.
		transform.localPosition = new Vector3(5000, 0, 0);

		changeMenu(menuNum);

		// Starts the once-per-second heart refresh; it keeps running while the panel is off
		// screen.
		InvokeRepeating("checkHeart",1,1);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void btnClick(GameObject obj) {
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"), 0.3f);
		// The tab number is the fifth character of the clicked object's name, so a name whose
		// fifth character is 3 opens tab 3. A non-digit there makes int.Parse throw.
		menuNum = int.Parse(obj.name.Substring(4,1));
		changeMenu(menuNum);
	}
	
	/// <summary>
	/// num must be between 1 and btns.Length because menuNum-1 indexes btns and btnIcons. Every
	/// panel, including the result popups, is first moved to its own off-screen slot, and then only
	/// the chosen tab returns to the origin.
	/// </summary>
	public void changeMenu(int num) {

		Debug.Log("changeMenu " + num);

		menuNum = num;
		
		rubyPanel.transform.localPosition = new Vector3(0,-1000,0);
		heartPanel.transform.localPosition = new Vector3(0,-2000,0);
		itemPanel.transform.localPosition = new Vector3(0,-3000,0);
		skullPanel.transform.localPosition = new Vector3(0,-4000,0);
		completePanel.transform.localPosition = new Vector3(0,-5000,0);
		failedPanel.transform.localPosition = new Vector3(0,-5000,0);
		
		// Greys every tab and icon first, so only the selected tab ends up highlighted. btnIcons
		// must be at least as long as btns.
		for (int i = 0;i < btns.Length;i++) {
			btns[i].spriteName = "window_8_2";
			btnIcons[i].color = new Color(0.5f,0.5f,0.5f);
		}
		
		// btnIcons[4] to btnIcons[6] lie outside the tab loop; they are greyed here and lit only
		// when tab 3 is selected.
		btnIcons[4].color = new Color(0.5f,0.5f,0.5f);
		btnIcons[5].color = new Color(0.5f,0.5f,0.5f);
		btnIcons[6].color = new Color(0.5f,0.5f,0.5f);
		
		btns[menuNum-1].spriteName = "window_8_1";
		btnIcons[menuNum-1].color = new Color(1f,1f,1f);

		if (menuNum == 3) {
			btnIcons[4].color = new Color(1f,1f,1f);
			btnIcons[5].color = new Color(1f,1f,1f);
			btnIcons[6].color = new Color(1f,1f,1f);
		}

		switch (menuNum) {
		case 1:
			rubyPanel.transform.localPosition = new Vector3(0,0,0);
			checkRubyPrice();
		break;
		case 2:
			heartPanel.transform.localPosition = new Vector3(0,0,0);
		break;
		case 3:
			itemPanel.transform.localPosition = new Vector3(0,0,0);
			checkItemPrice();
		break;
		case 4:
			skullPanel.transform.localPosition = new Vector3(0,0,0);
		break;
		}
	}
	
	void checkRubyPrice() {
		// Prices are shown only after the payment layer is initialised and has products loaded;
		// otherwise the labels keep their current text. goldTxt[0] to goldTxt[5] line up with ruby
		// buttons 1 to 6.
		if (GPaymnetManager.isInited) { 
			if (SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.products.Count < 1) return;
			goldTxt[0].text = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails("em22").price;
			goldTxt[1].text = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails("em65").price;
			goldTxt[2].text = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails("em150").price;
			goldTxt[3].text = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails("em500").price;
			goldTxt[4].text = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails("em1000").price;
			goldTxt[5].text = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails("em1800").price;
		}
	}

	void checkItemPrice() {
		// Same guard as checkRubyPrice; itemTxt[i] shows the price of item button i+1.
		if (GPaymnetManager.isInited) { 
			if (SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.products.Count < 1) return;
			itemTxt[0].text = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails("1item10").price;
			itemTxt[1].text = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails("2item10").price;
			itemTxt[2].text = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails("3item10").price;
			itemTxt[3].text = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails("4item10").price;
			itemTxt[4].text = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails("5item").price;
			itemTxt[5].text = SA_Singleton<AndroidInAppPurchaseManager>.instance.inventory.GetProductDetails("6item").price;			
		}
	}
	
	void buyRuby(GameObject obj) {
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"), 0.3f);
		// buyRubyNum has to stay unchanged until buyRubyComplete runs, because that method reads
		// it to pick the amount to credit.
		buyRubyNum = int.Parse(obj.name.Substring(4,1));
		viewLoading();
		
		// In test mode no billing call is made and the credit is applied after 3 seconds.
		if (Vars.test) {
			Invoke("buyRubyComplete",3);
		} else {
			switch (buyRubyNum) {
			case 1:
				Singleton<Billing>.Instance.Purchase("em22");
			break;
			case 2:
				Singleton<Billing>.Instance.Purchase("em65");
			break;
			case 3:
				Singleton<Billing>.Instance.Purchase("em150");
			break;
			case 4:
				Singleton<Billing>.Instance.Purchase("em500");
			break;
			case 5:
				Singleton<Billing>.Instance.Purchase("em1000");
			break;
			case 6:
				Singleton<Billing>.Instance.Purchase("em1800");
			break;
			}
		}
	}

	/// <summary>
	/// Credits rubies for the button stored in buyRubyNum. For example, button 3 buys "em150" and
	/// adds 130. Any other index adds nothing but still saves, closes the loading panel and unlocks
	/// the achievement.
	/// </summary>
	void buyRubyComplete () {
		switch (buyRubyNum) {
		case 1:
			Vars.myRuby += 22;
		break;
		case 2:
			Vars.myRuby += 55;
		break;
		case 3:
			Vars.myRuby += 130;
		break;
		case 4:
			Vars.myRuby += 440;
		break;
		case 5:
			Vars.myRuby += 800;
		break;
		case 6:
			Vars.myRuby += 1800;
		break;
		}
		
		// Saves the balance before hideLoading, which also opens the success popup.
		PlayerPrefs.SetInt("myRuby",Vars.myRuby);
		hideLoading();

		Singleton<GPGS>.Instance.unlockAchievement(5, 0);
	}

	void checkHeart() {
		// Shows hearts as current/max, for example "3/5".
		heartCount.text = Vars.myHeart.ToString() + "/" + Vars.maxHeart.ToString();
		// When hearts are full, the refill button is hidden and the max-heart button moves into
		// its slot. A maximum of 20 is the cap, so the max-heart button is hidden as well.
		if (Vars.myHeart >= Vars.maxHeart) {
			fillHeartBtn.SetActive(false);
			maxHeartBtn.transform.localPosition = new Vector3(-214,-300,0);
			if (Vars.maxHeart == 20) {
				maxHeartBtn.SetActive(false);
			}
			fillHeartTime.enabled = false;
			heartBar.fillAmount = 1;
		} else {
			fillHeartBtn.SetActive(true);
			fillHeartBtn.transform.localPosition = new Vector3(-214,-275,0);
			maxHeartBtn.transform.localPosition = new Vector3(-214,-344,0);
			if (Vars.maxHeart == 20) {
				maxHeartBtn.SetActive(false);
				// When the max-heart button is hidden at the cap, the refill button moves to the
				// vacated centred slot at y -300.
				fillHeartBtn.transform.localPosition = new Vector3(-214,-300,0);
			}
			fillHeartTime.enabled = true;
			fillHeartTime.text = "+1 in " + getFillTime();
			// Float division, so 3 of 5 hearts fills 0.6 of the bar.
			heartBar.fillAmount = (float)Vars.myHeart / Vars.maxHeart;
		}
	}
	
	/// <summary>
	/// Spends 10 rubies to fill hearts to the current maximum and saves both values. With fewer
	/// than 10 rubies, whichever manager is assigned shows its not-enough notice.
	/// </summary>
	void fillHeart() {
		if (Vars.myRuby >= 10) {
			Vars.myRuby -= 10;
			Vars.myHeart = Vars.maxHeart;
			PlayerPrefs.SetInt("myRuby",Vars.myRuby);
			PlayerPrefs.SetInt("myHeart",Vars.myHeart);
		} else {
			if (manager != null) manager.notEnough("ruby");
			if (gameManager != null) gameManager.notEnoughRuby();
		}
	}
	
	/// <summary>
	/// Spends 250 rubies to raise the heart maximum by one and saves both values.
	/// </summary>
	void buyMaxHeart() {
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"), 0.3f);
		if (Vars.myRuby >= 250) {
			Vars.myRuby -= 250;
			Vars.maxHeart += 1;
			PlayerPrefs.SetInt("myRuby",Vars.myRuby);
			PlayerPrefs.SetInt("maxHeart",Vars.maxHeart);
			Singleton<GPGS>.Instance.unlockAchievement(17, 0);
		} else {
			if (manager != null) manager.notEnough("ruby");
			if (gameManager != null) gameManager.notEnoughRuby();
		}
		// Runs whether or not the purchase succeeded. A zero timestamp means no regeneration timer
		// is running, because getChargeHeartCount resets it to 0 at full hearts, so the timer
		// starts from the current time here.
		if (Vars.lastHeartChargeTime == 0) {
			Vars.lastHeartChargeTime = manager != null ? manager.curTimeToInt() : curTimeToInt();
			PlayerPrefs.SetInt("lastHeartChargeTime", Vars.lastHeartChargeTime);
		}
	}
	
	void buyItem(GameObject obj) {
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"), 0.3f);
		// buyItemNum is read later by buyItemComplete, so it must stay unchanged until the
		// purchase resolves.
		buyItemNum = int.Parse(obj.name.Substring(4,1));
		viewLoading();
		
		if (Vars.test) {
			Invoke("buyItemComplete",3);
		} else {
			switch (buyItemNum) {
			case 1:
				Singleton<Billing>.Instance.Purchase("1item10");
			break;
			case 2:
				Singleton<Billing>.Instance.Purchase("2item10");
			break;
			case 3:
				Singleton<Billing>.Instance.Purchase("3item10");
			break;
			case 4:
				Singleton<Billing>.Instance.Purchase("4item10");
			break;
			case 5:
				Singleton<Billing>.Instance.Purchase("5item");
			break;
			case 6:
				Singleton<Billing>.Instance.Purchase("6item");
			break;
			}
		}
	}
	
	/// <summary>
	/// Button numbers do not match item slots in order. For example, button 2 adds 10 to myItem_2,
	/// while button 4 adds 10 to myItem_1. Buttons 5 and 6 are bundles that add to more than one
	/// slot.
	/// </summary>
	void buyItemComplete () {
		switch (buyItemNum) {
		case 1:
			Vars.myItem_0 += 10;
		break;
		case 2:
			Vars.myItem_2 += 10;
		break;
		case 3:
			Vars.myItem_3 += 10;
		break;
		case 4:
			Vars.myItem_1 += 10;
		break;
		case 5:
			Vars.myItem_3 += 10;
			Vars.myItem_2 += 5;
		break;
		case 6:
			Vars.myItem_1 += 10;
			Vars.myItem_2 += 5;
			Vars.myItem_3 += 5;
		break;
		}
		
		// All four slots are saved whichever one changed.
		PlayerPrefs.SetInt("myItem_0",Vars.myItem_0);
		PlayerPrefs.SetInt("myItem_1",Vars.myItem_1);
		PlayerPrefs.SetInt("myItem_2",Vars.myItem_2);
		PlayerPrefs.SetInt("myItem_3",Vars.myItem_3);
		hideLoading();

		Singleton<GPGS>.Instance.unlockAchievement(4, 0);
	}

	void buyFailed () {
	}
	
	void buySkull(GameObject obj) {
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"), 0.3f);
		// The cost is looked up from buySkullNum, so that field must be set before getSkullCost is
		// called.
		buySkullNum = int.Parse(obj.name.Substring(4,1));
		if (Vars.myRuby >= getSkullCost()) {
			Vars.myRuby -= getSkullCost();
			PlayerPrefs.SetInt("myRuby",Vars.myRuby);
			buySkullComplete();
		} else {
			if (manager != null) manager.notEnough("ruby");
			if (gameManager != null) gameManager.notEnoughRuby();
		}
	}
	
	/// <summary>
	/// Maps skull buttons 1 to 6 to ruby costs of 10 to 200. An index outside that range costs 0,
	/// so the affordability check passes and buySkullComplete credits nothing.
	/// </summary>
	int getSkullCost() {
		int cost = 0;
		switch (buySkullNum) {
		case 1:
			cost = 10;
		break;
		case 2:
			cost = 20;
		break;
		case 3:
			cost = 30;
		break;
		case 4:
			cost = 50;
		break;
		case 5:
			cost = 100;
		break;
		case 6:
			cost = 200;
		break;
		}
		return cost;
	}
	
	/// <summary>
	/// Credits skulls for buySkullNum, for example button 4 adds 22. Because no loading panel is
	/// open for this purchase, it goes straight to viewComplete.
	/// </summary>
	void buySkullComplete () {
		switch (buySkullNum) {
		case 1:
			Vars.mySkull += 2;
		break;
		case 2:
			Vars.mySkull += 4;
		break;
		case 3:
			Vars.mySkull += 10;
		break;
		case 4:
			Vars.mySkull += 22;
		break;
		case 5:
			Vars.mySkull += 40;
		break;
		case 6:
			Vars.mySkull += 100;
		break;
		}
		
		PlayerPrefs.SetInt("mySkull",Vars.mySkull);
		viewComplete();
		
		// Lets the bomb panel under the menu manager refresh whether it is enabled now that the
		// skull count has changed.
		if (manager != null) manager.bombPanel.GetComponent<Panel_Bomb>().checkEnable();

		if (! Vars.test) {
			SA_Singleton<AndroidGoogleAnalytics>.instance.SendEvent("BuySkull","BuyNum:"+buySkullNum,Vars.clearStage.ToString(),1);
		}
	}
	
	void viewLoading() {
		loadingPanel.SendMessage("view");
	}
	/// <summary>
	/// Closes the loading panel and opens the success popup, so it is the common ending for billed
	/// purchases.
	/// </summary>
	void hideLoading() {
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_star_3"), 0.3f);
		loadingPanel.SendMessage("hide");
		viewComplete();
	}
	
	/// <summary>
	/// isBuyComplete stays true until hideComplete clears it.
	/// </summary>
	void viewComplete() {
		isBuyComplete = true;
		completePanel.transform.localPosition = new Vector3(0, 0, 0);
		completePopup.animation.Play("Exit_In");
	}
	
	/// <summary>
	/// Plays the exit animation and moves the panel away after 0.3 seconds, so the animation can
	/// finish before the panel disappears.
	/// </summary>
	public void hideComplete() {
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"), 0.3f);
		isBuyComplete = false;
		completePopup.animation.Play("Exit_Out");
		Invoke("hidePopup",0.3f);
	}
	
	void hidePopup() {
		completePanel.transform.localPosition = new Vector3(0, -5000, 0);
	}
	
	/// <summary>
	/// Closes the loading panel itself, because a failed purchase never reaches hideLoading.
	/// </summary>
	void viewFailed() {
		loadingPanel.SendMessage("hide");
		isBuyFailed = true;
		failedPanel.transform.localPosition = new Vector3(0, 0, 0);
		failedPopup.animation.Play("Exit_In");
	}
	
	public void hideFailed() {
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"), 0.3f);
		isBuyFailed = false;
		failedPopup.animation.Play("Exit_Out");
		Invoke("hideFailPopup",0.3f);
	}
	
	void hideFailPopup() {
		failedPanel.transform.localPosition = new Vector3(0, -5000, 0);
	}
	
	/// <summary>
	/// Leaves the shop: the menu manager returns to the map, or the game manager takes the shop
	/// panel down.
	/// </summary>
	void close () {
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"), 0.3f);
		if (manager != null) manager.changeMenu(PanelName.Map);
		if (gameManager != null) gameManager.shopPanelDown();
	}
	
	void hide () {
		transform.localPosition = new Vector3(3000, 0, 0);
	}
	
	/// <summary>
	/// Parks the panel at x 3000 and tells whichever manager is assigned to bring its own panel
	/// back up.
	/// </summary>
	void downMotionEnd () {
		transform.localPosition = new Vector3(3000, 0, 0);
		
		if (manager != null) manager.panelUp();
		if (gameManager != null) gameManager.panelUp();
	}
	
	/// <summary>
	/// Convert_TimeText runs first even when hearts are full, so any regeneration that is due gets
	/// credited before the full or overflow text is chosen. For example, 7 hearts with a maximum of
	/// 5 gives "+2".
	/// </summary>
	public string getFillTime() {
		string txt = Convert_TimeText();
		if (Vars.myHeart == Vars.maxHeart) txt = "FULL";
		
		if (Vars.myHeart > Vars.maxHeart) txt = "+" + (Vars.myHeart - Vars.maxHeart).ToString();
		return txt;
	}

	/// <summary>
	/// Seconds since a fixed UTC moment, truncated to int. The regeneration timestamps stored in
	/// Vars and PlayerPrefs use this same scale.
	/// </summary>
	public int curTimeToInt() {
		System.DateTime centuryBegin = new System.DateTime(2015, 7, 30, 8, 0, 0, System.DateTimeKind.Utc);	
		System.TimeSpan timeSpan = System.DateTime.UtcNow - centuryBegin;
		return (int)timeSpan.TotalSeconds;
	}
	
	public string Convert_TimeText() {
		// Time left until the next heart, equal to chargeTime minus the seconds since the last
		// charge. With chargeTime 600 and 125 seconds elapsed, 475 remain, which shows as "7:55".
		// A timestamp of 0 makes the elapsed time huge, so the result is at or below zero.
		int timeDif = Vars.chargeTime - (curTimeToInt() - Vars.lastHeartChargeTime);
		
		// Once the wait has run out, hearts are credited and "0:00" is shown for this tick.
		if (timeDif <= 0) {
			getChargeHeartCount();
			return "0:00";
		}
		
		int sec = timeDif % 60;
		int min = timeDif / 60;
		string txt = string.Format("{0:0}:{1:00}",min,sec);
		return txt;
	}

	/// <summary>
	/// Each loop pass credits one heart if another full chargeTime has passed and advances the
	/// timestamp by exactly chargeTime, so leftover partial time carries over. With chargeTime 300,
	/// a timestamp of 1000 and now 1700, two hearts are added and the timestamp becomes 1600. The
	/// loop makes at most maxHeart passes.
	/// </summary>
	public void getChargeHeartCount() {
		int chargeHeartCount = 0;
		for (int i = 0; i < Vars.maxHeart; i++) {
			if (Vars.lastHeartChargeTime + Vars.chargeTime <= curTimeToInt()) {
				chargeHeartCount++;
				Vars.lastHeartChargeTime += Vars.chargeTime;
			}
		}
		Vars.myHeart += chargeHeartCount;
		// Hearts are clamped to the maximum, and the timestamp is zeroed to mark that no
		// regeneration is pending.
		if (Vars.myHeart >= Vars.maxHeart) {
			Vars.myHeart = Vars.maxHeart;
			Vars.lastHeartChargeTime = 0;
		}
		
		PlayerPrefs.SetInt("myHeart", Vars.myHeart);
		PlayerPrefs.SetInt("lastHeartChargeTime", Vars.lastHeartChargeTime);
	}
	
}
