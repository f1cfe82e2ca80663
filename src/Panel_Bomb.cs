/*
 * Shows the bomb upgrade panel: six bomb rows, each covering five values of Vars.bombLevel, with a
 * progress gauge, a block button and one shared cost label that moves to the row being levelled.
 * Start, and each purchase in bombLevelUp, work out the tier with getBombNum, relock every row
 * with reset, then unlock the earned rows in setBombImg. A purchase writes the skull count and
 * level to PlayerPrefs, and checkEnable shows or clears the side menu badge using the same cost
 * table.
 */
using UnityEngine;

public class Panel_Bomb : MonoBehaviour 
{
	public MenuManager manager;
	
	public UISprite[] bombImg;
	public UISprite[] guageImg;
	public GameObject[] blockBtn;
	public UILabel cost;
	
	int bombNum;
	/// <summary>
	/// Local y of the cost label for each of the six rows, indexed by row.
	/// </summary>
	int[] posy = new int[]{215,70,-75,-220,-365,-510};

	public GameObject[] resize;
	
	void Awake()
	{
		if (Vars.screenWid < 1)
		{
			transform.FindChild("Panel").localScale = new Vector3(Vars.screenWid,Vars.screenWid,0);
		}
	}
	
	void Start () 
	{
		manager.resize (resize);
		
		transform.localPosition = new Vector3(4000,0,0);
		
		bombNum = getBombNum();
		// At tier six every row is earned and filled, so the cost label is hidden instead of
		// placed.
		if (bombNum == 6)
		{
			for (int n = 0; n < bombImg.Length; n++ )
			{
				bombImg[n].spriteName = "bomb_" + (n+1);
				bombImg[n].MakePixelPerfect();
				bombImg[n].transform.localScale = new Vector3(0.5f,0.5f,1.0f);
				guageImg[n].fillAmount = 1;
				blockBtn[n].SetActive(true);
			}
			cost.enabled = false;
		}
		else
		{
			reset ();
			setBombImg();
		}
	}
	
	public void reset()
	{
		for (int n = 0; n < bombImg.Length; n++ )
		{
			bombImg[n].spriteName = "lock";
			bombImg[n].MakePixelPerfect();
			bombImg[n].transform.localScale = new Vector3(1.2f,1.2f,1.0f);
			guageImg[n].fillAmount = 0;
			blockBtn[n].SetActive(true);
		}
		// Runs after every relock, so the badge follows the current level and skull count.
		checkEnable();
	}

	public void checkEnable()
	{
		// The side menu badge shows whenever there is a next level and the skulls cover its cost.
		if (getCost () > 0 && Vars.mySkull >= getCost ())
		{
			manager.sideMenu.isSkull = true;
			manager.sideMenu.viewNew();
		}
		else
		{
			manager.sideMenu.isSkull = false;
			manager.sideMenu.hideNew();
		}
	}
	
	void setBombImg()
	{
		for (int n = 0; n < bombImg.Length; n++ )
		{
			// Only rows up to the current tier get a bomb sprite; later rows keep the lock sprite
			// and scale set by reset.
			if (bombNum >= n+1)
			{
				bombImg[n].spriteName = "bomb_" + (n+1);
				bombImg[n].MakePixelPerfect();
				bombImg[n].transform.localScale = new Vector3(0.5f,0.5f,1.0f);
				cost.transform.localPosition = new Vector3(219,posy[n],0);
				
				guageImg[n].fillAmount = 0;
				
				// The row still below its upper bound is the one being levelled: for bombLevel 7
				// the tier is 2, row 0 fills fully, and row 1 hides its block button, fills to 2/5
				// = 0.4 and shows cost 14 at y 70.
				if (Vars.bombLevel < ((n+1)*5))
				{
					blockBtn[n].SetActive(false);
					guageImg[n].fillAmount = (Vars.bombLevel % 5) / 5.0f;
					cost.text = getCost().ToString();
				}
				else
				{
					guageImg[n].fillAmount = 1;
				}
			}
		}
		
		if (bombNum == 6)
		{
			cost.enabled = false;
		}
	}
	
	void bombLevelUp()
	{
		// Takes the cost for the current level, saves both values, then rebuilds the rows from the
		// new tier.
		if (Vars.mySkull >= getCost ())
		{
			Vars.mySkull -= getCost();
			PlayerPrefs.SetInt ("mySkull", Vars.mySkull);
			Vars.bombLevel++;
			PlayerPrefs.SetInt ("bombLevel", Vars.bombLevel);
			
			bombNum = getBombNum();
			reset();
			setBombImg();
			AudioManager.Instance.Play (Vars.sound.getSnd ("snd_star_2"),0.2f);
		}
		else
		{
			manager.notEnough("skull");
		}
	}
	
	void Update () 
	{
	}
	
	void close()
	{
		manager.changeMenu(PanelName.Map);
	}
	
	void hide()
	{
		transform.localPosition = new Vector3(3000,0,0);
	}

	void downMotionEnd()
	{
		transform.localPosition = new Vector3(3000,0,0);
		manager.panelUp();
	}

	/// <summary>
	/// Maps level to tier in steps of five: 0 to 4 gives 1, 5 to 9 gives 2, and 25 or more gives 6.
	/// </summary>
	int getBombNum()
	{
		int n = 0;
		
		if (Vars.bombLevel < 5)
		{
			n = 1;
		}
		else if (Vars.bombLevel < 10)
		{
			n = 2;
		}
		else if (Vars.bombLevel < 15)
		{
			n = 3;
		}
		else if (Vars.bombLevel < 20)
		{
			n = 4;
		}
		else if (Vars.bombLevel < 25)
		{
			n = 5;
		}
		else 
		{
			n = 6;
		}
		
		return n;
	}
	
	/// <summary>
	/// Skull price of the next level, indexed by the current one; levels outside 0 to 24 fall
	/// through to 0, which checkEnable treats as nothing left to buy.
	/// </summary>
	int getCost()
	{
		int n = 0;
		switch (Vars.bombLevel)
		{
			case 0:
				n = 1;
				break;
			case 1:
				n = 2;
				break;
			case 2:
				n = 5;
				break;
			case 3:
				n = 7;
				break;
			case 4:
				n = 10;
				break;
			case 5:
				n = 10;
				break;
			case 6:
				n = 12;
				break;
			case 7:
				n = 14;
				break;
			case 8:
				n = 16;
				break;
			case 9:
				n = 17;
				break;
			case 10:
				n = 20;
				break;
			case 11:
				n = 25;
				break;
			case 12:
				n = 30;
				break;
			case 13:
				n = 32;
				break;
			case 14:
				n = 34;
				break;
			case 15:
				n = 36;
				break;
			case 16:
				n = 38;
				break;
			case 17:
				n = 40;
				break;
			case 18:
				n = 40;
				break;
			case 19:
				n = 45;
				break;
			case 20:
				n = 50;
				break;
			case 21:
				n = 50;
				break;
			case 22:
				n = 50;
				break;
			case 23:
				n = 50;
				break;
			case 24:
				n = 50;
				break;
		}
		
		return n;
	}
}
