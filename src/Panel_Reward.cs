/*
 * Lists unclaimed achievement rewards and pays them out. Vars.achievementComplete holds
 * achievement ids, each followed by a comma. makeList builds one row per id, with its icon and
 * amount taken from getImgName's "kind_amount" code. Claiming a row adds the amount to the
 * matching stock in Vars and PlayerPrefs, drops the id from the string, saves it and rebuilds the
 * list. The side menu's new-mark follows whether any ids remain.
 */
using UnityEngine;

public class Panel_Reward : MonoBehaviour {
	public MenuManager manager;
	
	public GameObject scroll;
	public GameObject parent;
	public GameObject rewardPrefab;
	// Use this for initialization
	void Start () {
		if(Vars.screenWid < 1){
			this.transform.FindChild("Panel").localScale = new Vector3(Vars.screenWid,Vars.screenWid,0);
		}
		this.transform.localPosition = new Vector3(6000,0,0);
	}
	
	void makeList(){
		char sep = ',';
		string[] ids = Vars.achievementComplete.Split(sep);
		
		// The trailing comma leaves an empty last element, so "A,B," splits into three parts, two
		// rows, and a length of at least 2 means one id or more.
		if(ids.Length >= 2){
			manager.sideMenu.isReward = true;
			manager.sideMenu.viewNew();
		}else{
			manager.sideMenu.isReward = false;
			manager.sideMenu.hideNew();
		}
		
		foreach(Transform child in parent.transform)
		{
			Destroy(child.gameObject);
		}
		char sep2 = '_';
		for(int i=0;i<ids.Length-1;i++){

			GameObject tmp = NGUITools.AddChild(parent,rewardPrefab);
			tmp.transform.localScale = new Vector3(1,1,1);
			if(Vars.screenWid <1 ){
				tmp.transform.localScale = new Vector3(1*Vars.screenWid,1*Vars.screenWid,1);
			}
			
			tmp.name = "reward_"+i;

			// Rows are not draggable while there are fewer than eight ids.
			if(ids.Length < 9){
				tmp.GetComponent<UIDragScrollView>().enabled =false;
			}
			
			// If no achievement is found, the row keeps the prefab's title and description.
			GPAchievement value = SA_Singleton<GooglePlayManager>.instance.GetAchievement( ids[i] );
			
			string img = getImgName(ids[i]);
			
			string[] imgArr = img.Split(sep2);
			
			tmp.transform.FindChild("getBtn").GetComponent<UIButtonMessage>().target = this.gameObject;
			// The button takes the id as its name so that getItem can read which reward was tapped
			// from obj.name.
			tmp.transform.FindChild("getBtn").name = ids[i];
			
			if(imgArr[0] == "gold"){
				tmp.transform.FindChild("img").GetComponent<UISprite>().spriteName = "bubble_gold";				
			}
			
			if(imgArr[0] == "skull"){
				tmp.transform.FindChild("img").GetComponent<UISprite>().spriteName = "bubble_9";				
			}
			
			if(imgArr[0] == "all"){
				tmp.transform.FindChild("img").GetComponent<UISprite>().spriteName = "all";				
			}
			if(imgArr[0] == "guide"){
				tmp.transform.FindChild("img").GetComponent<UISprite>().spriteName = "bubble_item_0";				
			}
			
			if(imgArr[0] == "rainbow"){
				tmp.transform.FindChild("img").GetComponent<UISprite>().spriteName = "bubble_item_1";				
			}
			
			if(imgArr[0] == "fire"){
				tmp.transform.FindChild("img").GetComponent<UISprite>().spriteName = "bubble_item_2";				
			}
			
			// "gold_3" gives "x3".
			tmp.transform.FindChild("count").GetComponent<UILabel>().text = "x"+imgArr[1];
			
			if(value != null){	
				tmp.transform.FindChild("title").GetComponent<UILabel>().text = value.name;
				tmp.transform.FindChild("script").GetComponent<UILabel>().text = value.description;
			}
			
		}
		parent.GetComponent<UIGrid>().repositionNow = true;
		
	}
	
	void getItem(GameObject obj){
		char sep2 = '_';
		string[] imgArr = getImgName(obj.name).Split(sep2);
		
		if(imgArr[0].Contains("gold")){
			Vars.myRuby += int.Parse (imgArr[1]);
			PlayerPrefs.SetInt("myRuby",Vars.myRuby);
		}
		if(imgArr[0].Contains("skull")){
			Vars.mySkull += int.Parse (imgArr[1]);
			PlayerPrefs.SetInt("mySkull",Vars.mySkull);
		}
		if(imgArr[0].Contains("guide")){
			Vars.myItem_0 += int.Parse (imgArr[1]);
			PlayerPrefs.SetInt("myItem_0",Vars.myItem_0);
		}
		if(imgArr[0].Contains("rainbow")){
			Vars.myItem_1 += int.Parse (imgArr[1]);
			PlayerPrefs.SetInt("myItem_1",Vars.myItem_1);
		}
		if(imgArr[0].Contains("fire")){
			Vars.myItem_2 += int.Parse (imgArr[1]);
			PlayerPrefs.SetInt("myItem_2",Vars.myItem_2);
		}
		
		
		char sep = ',';
		string[] ids = Vars.achievementComplete.Split(sep);
		
		string achievementStr ="";
		
		
		// Keeps every id that does not contain the claimed name, each with its comma, e.g.
		// claiming ACHIEVEMENT_ID_04 from "ACHIEVEMENT_ID_04,ACHIEVEMENT_ID_05," leaves
		// "ACHIEVEMENT_ID_05,".
		for(int i=0;i<ids.Length-1;i++){
			if(!ids[i].Contains(obj.name)){
				achievementStr += ids[i]+",";
			}
		}
			
		Vars.achievementComplete = achievementStr;

		PlayerPrefs.SetString("achievementComplete",Vars.achievementComplete);
		
		makeList();
	}
	// Update is called once per frame
	void Update () {
	
	}
	void close(){
		manager.changeMenu(PanelName.Map);
	}
	
	void hide(){
		this.transform.localPosition = new Vector3(6000,0,0);
	}
	/// <summary>
	/// Parks the panel offscreen and hands over to the manager's panelUp.
	/// </summary>
	void downMotionEnd(){
		this.transform.localPosition = new Vector3(6000,0,0);
		manager.panelUp();
	}
	
	string getImgName(string id){
		
		// Ids not matched below fall back to "skull_5"; the text before '_' is the reward kind and
		// the rest the amount.
		string img = "skull_5";
		if(id == "ACHIEVEMENT_ID_01"){
			img = "skull_1";
		}
		if(id == "ACHIEVEMENT_ID_02"){
			img = "skull_1";
		}
		if(id == "ACHIEVEMENT_ID_03"){
			img = "skull_1";
		}
		if(id == "ACHIEVEMENT_ID_04"){//리워드
			img = "gold_1";
		}
		if(id == "ACHIEVEMENT_ID_05"){//리워드
			img = "guide_1";
		}
		if(id == "ACHIEVEMENT_ID_06"){//리워드
			img = "gold_1";
		}
		if(id == "ACHIEVEMENT_ID_07"){//리워드
			img = "gold_1";
		}
		if(id == "ACHIEVEMENT_ID_08"){//리워드
			img = "gold_1";
		}
		if(id == "ACHIEVEMENT_ID_09"){//리워드
			img = "gold_1";
		}
		if(id == "ACHIEVEMENT_ID_10"){//리워드
			img = "gold_3";
		}
		if(id == "ACHIEVEMENT_ID_11"){//리워드
			img = "gold_2";
		}
		if(id == "ACHIEVEMENT_ID_12"){//리워드
			img = "gold_2";
		}
		if(id == "ACHIEVEMENT_ID_13"){//리워드
			img = "gold_5";
		}
		if(id == "ACHIEVEMENT_ID_14"){//리워드
			img = "gold_3";
		}
		if(id == "ACHIEVEMENT_ID_15"){//리워드
			img = "gold_5";
		}
		if(id == "ACHIEVEMENT_ID_16"){//리워드
			img = "rainbow_1";
		}
		if(id == "ACHIEVEMENT_ID_17"){//리워드
			img = "gold_1";
		}
		if(id == "ACHIEVEMENT_ID_18"){//리워드
			img = "skull_1";
		}
		if(id == "ACHIEVEMENT_ID_19"){//리워드
			img = "fire_1";
		}
		
		return img;
		
	}
}
