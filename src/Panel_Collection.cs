/*
 * Builds the scrollable quest list and keeps the side menu quest badge in step with a count of
 * completable quests. Start restores QuestData.questComplete from a comma-separated PlayerPrefs
 * string, rescales the clip region and grid spacing on narrow screens, then spawns one QuestList
 * row per quest. Each row gets this panel as its parent; addComplete and setComplete raise and
 * lower the counter, and the badge clears only when the counter returns to zero.
 */
using UnityEngine;

public class Panel_Collection : MonoBehaviour 
{
	public MenuManager manager;
	
	public GameObject scroll;
	public GameObject parent;
	
	public GameObject questPrefab;

	public GameObject[] resize;

	int completeCount = 0;
	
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
		
		
		transform.localPosition = new Vector3(5000,0,0);

		string data = PlayerPrefs.GetString ("completeData");
		// On first run a string of zeros is saved but not parsed, so questComplete keeps its
		// current values.
		if (data.Length < 1)
		{
			string str = string.Empty;
			for (int n = 0; n < QuestData.questComplete.Length; n++ )
			{
				str += "0,";
			}
			PlayerPrefs.SetString("completeData", str);
		}
		else
		{
			string[] item = data.Split(","[0]);
			
			// The trailing comma makes Split return one empty item after the last value, so stored
			// data for N quests gives N+1 items; shorter data is padded with zeros in memory only,
			// e.g. with 3 quests "0,1," becomes "0,1,0,".
			if (item.Length <= QuestData.questComplete.Length)
			{
				for (int n = item.Length; n < QuestData.questComplete.Length + 1; n++)
				{
					data += "0,";
				}
			}
			
			item = data.Split(","[0]);
			
			for (int n = 0; n < QuestData.questComplete.Length; n++ )
			{
				QuestData.questComplete[n] = int.Parse(item[n]);
			}
		}

		if (Vars.screenWid < 1)
		{
			scroll.GetComponent<UIPanel>().baseClipRegion = new Vector4(0,-46 * Vars.screenWid,580 * Vars.screenWid,722 * Vars.screenWid);
			parent.transform.localPosition = new Vector3(0,parent.transform.localPosition.y * Vars.screenWid,0);
			
			parent.GetComponent<UIGrid>().cellHeight = parent.GetComponent<UIGrid>().cellHeight * Vars.screenWid;
		}
		
		makeQuestList();
	}
	
	void makeQuestList()
	{
		// Quest numbers run from 1 to questCount, and each row is named quest_n.
		for (int n = 1; n < QuestData.questCount+1; n++ )
		{
			GameObject obj = NGUITools.AddChild(parent,questPrefab);
			obj.transform.localScale = new Vector3(1.2f,1.2f,1);	

			if (Vars.screenWid < 1)
			{
				obj.transform.localScale = new Vector3(1.2f*Vars.screenWid,1.2f*Vars.screenWid,1);	
			}
			obj.name = "quest_" + n;
			
			obj.GetComponent<QuestList>().parent = this.GetComponent<Panel_Collection>();
			obj.GetComponent<QuestList>().init(n);
		}
		
		parent.GetComponent<UIGrid>().repositionNow =true;
	}

	public void addComplete()
	{
		completeCount++;
		manager.sideMenu.isQuest = true;
		manager.sideMenu.viewNew();
	}
	
	public void setComplete()
	{
		completeCount--;
		
		if(completeCount == 0)
		{
			manager.sideMenu.isQuest = false;
			manager.sideMenu.hideNew();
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
}
