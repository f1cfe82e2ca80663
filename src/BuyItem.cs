/*
 * Shows the purchase popup for the item chosen in gameUI.useItemNum, which indexes the parallel
 * cost and itemNames arrays and so must be 0 to 3. setItem fills and opens the popup, and buyItem
 * spends rubies and adds one to the matching Vars item counter. close hides the popup and clears
 * gameUI.isBuyItem 0.2 seconds later through gameResume.
 */
using UnityEngine;

public class BuyItem : MonoBehaviour {

	public Panel_GameUI gameUI;
	public UILabel rubyTxt;
	public UILabel itemName;
	public UILabel itemScript;
	public UILabel itemCost;
	public UISprite itemImg;
	public UISprite cursor;
	
	public UILabel[] labels;

	/// <summary>
	/// Ruby prices, in the same order as itemNames and the bubble_item_ sprite numbers.
	/// </summary>
	private int[] cost = new int[] {7, 7, 11, 11};
	private string[] itemNames = new string[] {"Long Guide Line", "Rainbow Bubble", "Fireball Bubble", "Thunder Bubble"}; 

	public void show() {
		gameObject.SetActive(true);
	}
	public void hide() {
		gameObject.SetActive(false);
	}

	void Start () {
		if( Vars.fontManager != null ){
			Vars.fontManager.getFont(labels);
		}
	}

	public void setItem() {
		show();
		rubyTxt.text = Vars.myRuby.ToString();
		itemCost.text = cost[gameUI.useItemNum].ToString();
		itemImg.spriteName = "bubble_item_" + gameUI.useItemNum;
		itemName.text = itemNames [gameUI.useItemNum];
		switch(gameUI.useItemNum){
		case 0:
			labels[0].text = Vars.fontManager.rang ["itemScript_0"];
			break;
		case 1:
			labels[0].text = Vars.fontManager.rang ["itemScript_1"];
			break;
		case 2:
			labels[0].text = Vars.fontManager.rang ["itemScript_2"];
			break;
		case 3:
			labels[0].text = Vars.fontManager.rang ["itemScript_3"];
			break;
		}
		// The cursor moves 80 units per item starting from -210, so item 3 sits at x 30.
		cursor.transform.localPosition = new Vector3(-210 + (gameUI.useItemNum * 80), -89, 0);
	}

	void buyItem () {
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"), 0.3F);
		if(Vars.myRuby >= cost[gameUI.useItemNum]){
			Vars.myRuby-=cost[gameUI.useItemNum];
			if(gameUI.useItemNum == 0){
				Vars.myItem_0 ++;
			}
			if(gameUI.useItemNum == 1){
				Vars.myItem_1 ++;
			}
			if(gameUI.useItemNum == 2){
				Vars.myItem_2 ++;
			}
			if(gameUI.useItemNum == 3){
				Vars.myItem_3 ++;
			}
			// Counts are refreshed in gameUI before the popup closes, and saved after it closes.
			gameUI.checkItemCount ();
			close();
			gameUI.saveItemCount();
		}else{
			Debug.Log("not enough Ruby");
			// Without enough rubies nothing is spent and the popup stays open.
			gameUI.manager.notEnoughRuby();
		}
	}

	void buyRuby () {
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"), 0.3F);
		gameUI.manager.buyRuby();
	}

	public void close () {
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"), 0.3F);
		hide();
		Invoke ("gameResume", 0.2f);
	}
	void gameResume () {
		gameUI.isBuyItem = false;
	}
	
	/// <summary>
	/// Redrawn every frame so that rubies bought through buyRuby show at once.
	/// </summary>
	void Update () {
		rubyTxt.text = Vars.myRuby.ToString ();
	}
}
