/*
 * Drives the in-game HUD for the bomb charge and four consumable items. Each shot through shoot
 * fills the bomb gauge; at full charge the manager receives the bomb type for the player's tier,
 * and useBomb empties the gauge again. Item buttons take one from Vars.myItem_0 to myItem_3 when
 * an item is picked, give it back through itemUseCancel, or open the buy panel when none are left.
 * Counts reach PlayerPrefs only through saveItemCount.
 */
using UnityEngine;

public class Panel_GameUI : MonoBehaviour 
{
	public GameManager manager;
	public BuyItem itemBuyPanel;
	
	public UISprite[] addBtn;
	public UILabel[] itemCount;
	
	int bomb;
	int bombChargeCount;
	/// <summary>
	/// Number of shots needed for a full bomb charge.
	/// </summary>
	int bombFullCount = 30;
	public UILabel bombLevel;
	public UILabel gameLimit;
	public UISprite bombImg;
	public UISprite bombGuage;
	
	/// <summary>
	/// useItemNum is the last item button pressed; selectItemNum is the item actually taken from
	/// stock, or -1 when none is held.
	/// </summary>
	public int useItemNum = -1;
	public int selectItemNum = -1;
	
	public bool itemEnabled = true;
	public bool isBuyItem;
	
	bool useGuide;

	public UILabel[] labels;
	
	void Start () 
	{
		if (Vars.fontManager != null)
		{
			Vars.fontManager.getFont (labels);
		}
		
		if (Vars.fontManager != null)
		{
			labels[0].text = Vars.fontManager.rang["winScript"];
		}
		
		if (Vars.screenWid < 1)
		{
			transform.localScale = new Vector3(Vars.screenWid,Vars.screenWid,0);
		}
		
		itemBuyPanel.hide();
		
		bombLevel.text = "Lv." + Vars.bombLevel.ToString();
		bombGuage.fillAmount = 0;
		// Same five-level tiers as the bomb panel, but capped at 5 here.
		if (Vars.bombLevel < 5)
		{
			bomb = 1;
		}
		else if (Vars.bombLevel < 10)
		{
			bomb = 2;
		}
		else if (Vars.bombLevel < 15)
		{
			bomb = 3;
		}
		else if (Vars.bombLevel < 20)
		{
			bomb = 4;
		}
		else if (Vars.bombLevel < 25)
		{
			bomb = 5;
		}
		else 
		{
			bombImg.spriteName = "bomb_5";
			bomb = 5;
		}
		bombImg.spriteName = "bomb_" + bomb.ToString();
		bombImg.MakePixelPerfect();
		bombImg.transform.localScale = new Vector3(0.6f,0.6f,1);
		
		checkItemCount();
		isBuyItem = false;
	}
	
	public void checkItemCount()
	{
		if (Vars.myItem_0 > 0)
		{
			addBtn[0].enabled = false;
			itemCount[0].text = Vars.myItem_0.ToString();
		}
		else
		{
			addBtn[0].enabled = true;
			itemCount[0].text = string.Empty;
		}
		if (Vars.myItem_1 > 0)
		{
			addBtn[1].enabled = false;
			itemCount[1].text = Vars.myItem_1.ToString();
		}
		else
		{
			addBtn[1].enabled = true;
			itemCount[1].text = string.Empty;
		}
		if (Vars.myItem_2 > 0)
		{
			addBtn[2].enabled = false;
			itemCount[2].text = Vars.myItem_2.ToString();
		}
		else
		{
			addBtn[2].enabled = true;
			itemCount[2].text = string.Empty;
		}
		if (Vars.myItem_3 > 0)
		{
			addBtn[3].enabled = false;
			itemCount[3].text = Vars.myItem_3.ToString();
		}
		else
		{
			addBtn[3].enabled = true;
			itemCount[3].text = string.Empty;
		}
	}
	
	public void saveItemCount()
	{
		PlayerPrefs.SetInt ("myItem_0", Vars.myItem_0);
		PlayerPrefs.SetInt ("myItem_1", Vars.myItem_1);
		PlayerPrefs.SetInt ("myItem_2", Vars.myItem_2);
		PlayerPrefs.SetInt ("myItem_3", Vars.myItem_3);
		PlayerPrefs.SetInt ("myRuby", Vars.myRuby);
	}
	
	public void shoot()
	{
		if (bombChargeCount < bombFullCount)
		{
			bombChargeCount++;
			// The float cast keeps the division fractional: 15 shots give 0.5.
			bombGuage.fillAmount = bombChargeCount / (float)bombFullCount;
			if (bombChargeCount == bombFullCount)
			{
				bombImg.animation.Play("ReadyBomb");
				bombReady();
			}
		}
	}
	
	public void bombReady()
	{
		// The tier is offset by 40 before it is passed on, so tier 3 sends 43.
		manager.setBomb(bomb + 40);	
	}
	
	public void useBomb()
	{
		bombChargeCount = 0;
		bombGuage.fillAmount = bombChargeCount / (float)bombFullCount;
	}
	
	void useItem(GameObject obj)
	{
		if (manager.gameEnd)
		{
			return;
		}
		
		if (!itemEnabled)
		{
			return;
		}
		
		// Switching items gives back the one already held before the new one is taken.
		if (selectItemNum >= 0)
		{
			itemUseCancel();
		}	
		
		itemBuyPanel.hide();
		
		// The item index is the single digit at position 8 of the pressed button's name.
		int n = int.Parse(obj.name.Substring(8,1));
		
		useItemNum = n;
		if (useGuide)
		{
			if (n == 0)
			{
				return;
			}
		}	
		
		AudioManager.Instance.Play (Vars.sound.getSnd ("snd_btn"),0.3f);
		
		int num = 0;
		if (useItemNum == 0) num = Vars.myItem_0;
		if (useItemNum == 1) num = Vars.myItem_1;
		if (useItemNum == 2) num = Vars.myItem_2;
		if (useItemNum == 3) num = Vars.myItem_3;
		
		// With stock left, one item is taken now and passed to the manager; with none, the buy
		// panel opens instead.
		if (num > 0)
		{
			num--;
			if (useItemNum == 0) Vars.myItem_0 = num;
			if (useItemNum == 1) Vars.myItem_1 = num;
			if (useItemNum == 2) Vars.myItem_2 = num;
			if (useItemNum == 3) Vars.myItem_3 = num;
			
			selectItemNum = useItemNum;
			checkItemCount();
			isBuyItem = false;
			manager.useItem(useItemNum);
		}
		else
		{
			selectItemNum = -1;
			checkItemCount();
			isBuyItem = true;
			itemBuyPanel.setItem ();
		}
	}

	public void itemUseCancel()
	{
		Debug.Log("itemUseCancel");
		if (selectItemNum >= 0)
		{
			// Only item 0 also cancels the cannon guide when it is given back.
			if (useItemNum == 0) 
			{
				Vars.myItem_0++;
				
				manager.cannon.useGuideCancel();
			}
			if (useItemNum == 1) Vars.myItem_1++;
			if (useItemNum == 2) Vars.myItem_2++;
			if (useItemNum == 3) Vars.myItem_3++;
			selectItemNum = -1;
		}
		// The shooter is reset even when no item was held.
		manager.shooterReset();
		checkItemCount();
		isBuyItem = false;
	}
	
	void Update () 
	{
	}
	
	void downMotionEnd()
	{
		transform.localPosition = new Vector3(3000,0,0);
		
		// Where the HUD goes after its down motion depends on whether the game has ended.
		if (manager.gameEnd)
		{
			manager.gameEndPanelUp();
		}
		else
		{
			manager.shopPanelUp();
		}
	}
}
