/*
 * Fills one quest row with its three stages, star icons and reward, and handles taps on a stage or
 * the reward. init must run first, since goStage and getReward use the stage numbers, questNum,
 * rewardType and count that it stores. Stage data and rewards come from QuestData, star counts
 * from Vars.star, and claimed rewards are written to PlayerPrefs.
 */
using UnityEngine;

public class QuestList : MonoBehaviour {
	
	public UILabel questTxt;
	public UILabel stageTxt_1;
	public UILabel stageTxt_2;
	public UILabel stageTxt_3;

	public UISprite img_1;
	public UISprite img_2;
	public UISprite img_3;

	public UISprite rewardImg;
	public UISprite rewardCount;

	public GameObject questObj;
	public Panel_Collection parent;
	int questNum;
	int stage_1;
	int stage_2;
	int stage_3;
	int goToStage;
	string rewardType = string.Empty;
	int count;

	/// <summary>
	/// num is 1-based. The QuestData getters receive num − 1, while questComplete is indexed by num
	/// itself.
	/// </summary>
	public void init (int num) {
		questNum = num;
		questTxt.text = "QUEST . " + (questNum);
		int[] stage = QuestData.getQuestStage(questNum - 1);
		string reward = QuestData.getQuestReward(questNum-1);

		// The reward has the form type_count. For example, "gold_3" gives rewardType "gold", count
		// 3, icon reward_5 and count sprite text_29. A missing "_" part or a non-numeric count
		// makes this throw.
		string[] rewardParts = reward.Split ("_"[0]);
		rewardType = rewardParts[0];
		count = int.Parse (rewardParts[1]);

		if(rewardParts[0].Contains("gold")) rewardImg.spriteName = "reward_5";
		if(rewardParts[0].Contains("guide")) rewardImg.spriteName = "reward_2";
		if(rewardParts[0].Contains("fire")) rewardImg.spriteName = "reward_3";
		if(rewardParts[0].Contains("rain")) rewardImg.spriteName = "reward_1";
		if(rewardParts[0].Contains("thunder")) rewardImg.spriteName = "reward_4";

		// These checks run in order, so a later match overrides an earlier one.
		if(rewardParts[1].Contains("1")) rewardCount.spriteName = "text_27";
		if(rewardParts[1].Contains("2")) rewardCount.spriteName = "text_28";
		if(rewardParts[1].Contains("3")) rewardCount.spriteName = "text_29";


		rewardImg.GetComponent<UIButtonMessage>().enabled = false;
		// Already claimed rewards stay grey. Otherwise the reward is claimable only when all three
		// stages have 3 stars, and each such row is reported to the parent.
		if(QuestData.questComplete[questNum] == 1){
			rewardImg.color = new Color(0.5f,0.5f,0.5f);
			rewardCount.color = new Color(0.5f,0.5f,0.5f);
		}else{
			
			if(Vars.star[stage[0]] == 3 && Vars.star[stage[1]] == 3 && Vars.star[stage[2]] == 3) {
				rewardImg.color = new Color(1f,1f,1f);
				rewardCount.color = new Color(1f,1f,1f);
				rewardImg.GetComponent<UIButtonMessage>().enabled = true;
				parent.addComplete();
			}else{
				rewardImg.color = new Color(0.5f,0.5f,0.5f);
				rewardCount.color = new Color(0.5f,0.5f,0.5f);
			}
		}

		stage_1 = stage[0];
		stage_2 = stage[1];
		stage_3 = stage[2];
		
		stageTxt_1.text = "Lv." + (stage[0]);
		stageTxt_2.text = "Lv." + (stage[1]);
		stageTxt_3.text = "Lv." + (stage[2]);
		
		img_1.spriteName = getSpriteName(stage[0]);
		img_2.spriteName = getSpriteName(stage[1]);
		img_3.spriteName = getSpriteName(stage[2]);
	}

	/// <summary>
	/// Maps 0–3 stars to the quest_5 through quest_2 icons. Any other value gives an empty sprite
	/// name.
	/// </summary>
	string getSpriteName(int stageNum){
		string spriteName = string.Empty;
		
		if(Vars.star[stageNum] == 0) spriteName = "quest_5";
		if(Vars.star[stageNum] == 1) spriteName = "quest_4";
		if(Vars.star[stageNum] == 2) spriteName = "quest_3";
		if(Vars.star[stageNum] == 3) spriteName = "quest_2";
		
		return spriteName;
	}

	void goStage(GameObject obj){
		// Reads the character at index 4 of the tapped object's name. For example, "btn_2" selects
		// stage_2. A digit other than 1–3 keeps the previous goToStage.
		int num = int.Parse(obj.name.Substring(4,1));

		switch(num){
		case 1: goToStage = stage_1; break;
		case 2: goToStage = stage_2; break;
		case 3: goToStage = stage_3; break;
		}
		
		// Only stages up to Vars.clearStage can be opened. The 0.3 s delay lets the button
		// animation play before the MenuManager object is looked up by name.
		if(Vars.clearStage >= goToStage){
			obj.animation.Play("BtnAnim");
			Invoke("delay",0.3f);
		}
	}

	void delay(){
		GameObject.Find("MenuManager").GetComponent<MenuManager>().selectStage(goToStage);
	}

	void getReward(GameObject obj){
		obj.animation.Play("BtnAnim");
		QuestData.questComplete[questNum] = 1;

		// Saves every flag with a trailing comma. For example, flags 0,1,0 become "0,1,0,".
		string completeData = string.Empty;
		for(int i = 0; i < QuestData.questComplete.Length; i++){
			completeData += QuestData.questComplete[i] + ",";
		}

		PlayerPrefs.SetString("completeData",completeData);
		parent.setComplete();

		rewardImg.color = new Color(0.5f,0.5f,0.5f);		
		rewardCount.color = new Color(0.5f,0.5f,0.5f);
		rewardImg.GetComponent<UIButtonMessage>().enabled = false;

		// "gold" pays out in myRuby. guide, rain, fire and thunder map to items 0–3, and each new
		// total is saved at once.
		if(rewardType.Contains("gold")) {
			Vars.myRuby += count;
			PlayerPrefs.SetInt("myRuby",Vars.myRuby);
			}
		if(rewardType.Contains("guide")) {
			Vars.myItem_0 += count;
			PlayerPrefs.SetInt("myItem_0",Vars.myItem_0);
		}
		if(rewardType.Contains("rain")) {
			Vars.myItem_1 += count;
			PlayerPrefs.SetInt("myItem_1",Vars.myItem_1);
		}
		if(rewardType.Contains("fire")) {
			Vars.myItem_2 += count;
			PlayerPrefs.SetInt("myItem_2",Vars.myItem_2);
		}
		if(rewardType.Contains("thunder")) {
			Vars.myItem_3 += count;
			PlayerPrefs.SetInt("myItem_3",Vars.myItem_3);
		}
	}
}
