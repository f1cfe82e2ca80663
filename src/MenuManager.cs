using UnityEngine;
using System;
using System.Collections.Generic;

/// <summary>
/// Drives the main menu scene: builds the stage map, switches panels through PanelUp/PanelDown
/// animations, recharges hearts over time and places leaderboard icons beside stages.
/// </summary>
public class MenuManager : MonoBehaviour
{
	public GameObject mapPanel;
	public GameObject stagePanel;
	public GameObject roulettePanel;
	public GameObject bombPanel;
	public GameObject shopPanel;
	public GameObject collectPanel;
	public GameObject helpPanel;
	public GameObject notEnoughPanel;
	public GameObject rewardPanel;
	public GameObject saveDataPanel;

	public GameObject stageBtns;
	public GameObject friendBtns;
	public GameObject stageBtnPrefab;

	public GameObject btnsBg;
	public GameObject btnsBgPrafab_1;
	public GameObject btnsBgStart;
	public GameObject btnsBgEnd;
	public GameObject dragBg;

	public Panel_UI_Side sideMenu;

	int springY = 0;
	public bool isNotEnough = false;
	public GameObject scroll;
	bool isExit = false;

	public GameObject friendIcon;

	public GameObject friendPanel;

	public Texture[] randomIcons;

	bool isSaveData = false;

	/// <summary>
	/// Vars.screenWid of zero means shared state was never loaded, so this scene was entered first;
	/// only then are vars loaded and the sound source created.
	/// </summary>
	void Awake(){
		if(Vars.screenWid == 0){
			Singleton<LoadVars>.Instance.Init();
			GameObject soundSource = (GameObject)Instantiate(Resources.Load("soundSource", typeof(GameObject)));
			soundSource.name = "soundSource";
		}
	}

	/// <summary>
	/// Stars are re-read here because another scene may have changed the saved data.
	/// </summary>
	void Start ()
	{
		//다른 레벨에서 데이터 수정됐을 수 있음.
        string strGetStar = PlayerPrefs.GetString("getStar");
        Vars.totalStar = 0;

        // The saved string is comma separated with an unused first and last entry, so only indexes
        // 1 to Length-2 are parsed; a string shorter than two characters leaves every star
        // untouched and totalStar at zero.
        if (strGetStar.Length >= 2)
        {
            string[] stars = strGetStar.Split(new Char[] { "," [0] });

            for (int i = 1; i < stars.Length - 1; i++)
            {
                Vars.star[i] = int.Parse(stars[i]);
                Vars.totalStar += int.Parse(stars[i]);

            }
        }

		// The end cap uses a negative y scale so it is the start cap flipped vertically.
		btnsBgStart.transform.localScale = new Vector3 (1.2f*Vars.screenWid, 1.2f*Vars.screenWid, 1);
		btnsBgEnd.transform.localScale = new Vector3 (1.2f*Vars.screenWid, -1.2f*Vars.screenWid, 1);
		Vars.currentPanelName = PanelName.Map;
		Vars.changePanelName = PanelName.Map;
		makeStageBtn ();

		Singleton<AudioManager>.Instance.PlayMusic (Vars.sound.getSnd ("bgm_main"), .5f);

		//로딩창이 다가릴때까지 걸릴진 모르겠지만.. 버튼 잠시 막아두자.
		shopPanel.GetComponent<Panel_Shop> ().loadingPanel.SendMessage ("view");
		Invoke ("loadingHide", 0.5f);

		// Only the stars gained since the last stored total are sent to the achievement; saving
		// the new total first keeps a later visit from sending the same gain again.
		int getTotalStar = PlayerPrefs.GetInt ("GetTotalStar");
		PlayerPrefs.SetInt ("GetTotalStar", Vars.totalStar);
		if (Vars.totalStar > getTotalStar) {
			Singleton<GPGS>.Instance.achievement_Star(Vars.totalStar - getTotalStar);
		}

		if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED) {
			GPGS gpgs = Singleton<GPGS>.Instance;
			gpgs.submitScore();
			if(Vars.clearStage == 99)
				gpgs.unlockAchievement(10, 0);
		}

		rewardPanel.SendMessage ("makeList");
    } 
	   
	/// <summary>
	/// Hides the loading cover shown in Start. If a game is being continued, the next stage opens
	/// only when one exists, since opening a stage past totalStage fails.
	/// </summary>
	void loadingHide(){
		shopPanel.GetComponent<Panel_Shop> ().loadingPanel.SendMessage ("hide");

		//로딩이 끝나거나, 네트워크가 끊겼거나..네트워크에러
		//이때 curstage가 totalstage가 넘어가면 센드미씨지 에러남. 
		//스테이지 돌려줘야됨..
		if(Vars.continueGame){
			Vars.continueGame = false;
			if(Vars.stage < Vars.totalStage)
				selectStage(Vars.stage+1);
		}
	}

	public void resize(GameObject[] obj){
		for(int i=0; i<obj.Length; i++){
			obj[i].transform.localScale = new Vector3(obj[i].transform.localScale.x*Vars.screenWid, obj[i].transform.localScale.y, 0);
		}
	}
	
	public void repos(GameObject[] obj){
		for(int i=0; i<obj.Length; i++){
			obj[i].transform.localPosition = new Vector3(obj[i].transform.localPosition.x*Vars.screenWid, obj[i].transform.localPosition.y, 0);
		}
    }

    /// <summary>
    /// Map stage buttons in stage order, so btns[0] is stage 1; getBtnName searches this list.
    /// </summary>
    List<GameObject> btns = new List<GameObject>();

    /// <summary>
    /// Builds one button per stage from 1 to totalStage. Stages alternate across the twelve x
    /// offsets, two stages share each row, and rows rise 150 * screenWid. For example, stage 3 sits
    /// at x 130 on the second row, 150 * screenWid above stage 1.
    /// </summary>
    void makeStageBtn()
    {
        for (int i = 0; i < Vars.questStage.Length; i++)
        {
            Vars.questStage[i] = 0;
        }

        // Marks the three stages of each quest; Vars.questStage must be long enough for the
        // highest stage a quest names.
        for (int i = 0; i < QuestData.questCount; i++)
        {
            int[] questStage = QuestData.getQuestStage(i);
            Vars.questStage[questStage[0]] = 1;
            Vars.questStage[questStage[1]] = 1;
            Vars.questStage[questStage[2]] = 1;
        }


        //20, 250
        //130, -130
        //-250, -20
        int[] stageX = new int[] { 20, 250, 130, -130, -250, -20, 250, 20, -130, 130, -20, -250 };

        float stageY = -470;

        int stageXCount = 0;

        int stageYCount = 0;

        int stageBgCount = -2;

        int addBgCount = 0;

        //-250
        int startBgY = -250;

		float stageBtnDist = 250;
		// Half the 250-unit button spacing at the map scale; for screenWid 1 this is (int)(250 *
		// 1.2 / 2) = 150.
		int stageHalf = (int)(stageBtnDist*(1.2f*Vars.screenWid)/2);
		startBgY = (int)btnsBgStart.transform.localPosition.y;
		startBgY += stageHalf;

		float btnStart = 76;
		startBgY += (int)(btnStart*btnsBgStart.transform.localScale.y);

        for (int i = 1; i < Vars.totalStage + 1; i++)
        {
            GameObject child = NGUITools.AddChild(stageBtns, stageBtnPrefab);
            child.name = "stageBtn_" + i;
            child.transform.localPosition = new Vector3(stageX[stageXCount] * Vars.screenWid, stageY, 0);
			child.transform.localScale = new Vector3(1.2f*Vars.screenWid, 1.2f*Vars.screenWid, 1);

            stageXCount++;
            if (stageXCount == stageX.Length)
            {
                stageXCount = 0;
            }

            stageYCount++;
            if (stageYCount == 2)
            {
                stageYCount = 0;
                stageY += 150 * Vars.screenWid;
            }

            stageBgCount++;
            if (stageBgCount == 4)
            {
                stageBgCount = 0;
            }

            // A middle background tile is added every four stages, skipped for the last few stages
            // so the end cap closes the strip. Each tile moves the end cap to half a spacing above
            // itself.
            if (stageBgCount == 0 && i < Vars.totalStage - 4)
            {
                GameObject bg = NGUITools.AddChild(btnsBg, btnsBgPrafab_1);
                bg.name = "btnsBg_middle";
                bg.transform.localPosition = new Vector3(0, startBgY + 300 * Vars.screenWid * addBgCount, 0);
				bg.transform.localScale = new Vector3(1.2f*Vars.screenWid, 1.2f*Vars.screenWid, 1);

                btnsBgEnd.transform.localPosition = new Vector3(0, (int)bg.transform.localPosition.y + stageHalf, 0);

                addBgCount++;
            }

            // Stages up to one past the last cleared stage are unlocked.
            if (Vars.clearStage + 1 >= i)
            {
                child.GetComponent<StageBtn>().setStageBtn(true, Vars.star[i], i, this.GetComponent<MenuManager>());
            }
            else
            {
                child.GetComponent<StageBtn>().setStageBtn(false, Vars.star[i], i, this.GetComponent<MenuManager>());
            }
            btns.Add(child);
        }

        scroll.GetComponent<UIPanel>().baseClipRegion = new Vector4(0, -35, 734 * Vars.screenWid, 1210);

        dragBg.GetComponent<UISprite>().width = (int)(768 * Vars.screenWid);
		// The drag area stretches with width only on screens wider than the base; narrower screens
		// keep the fixed 800 extra.
		if (Vars.screenWid > 1) {
			dragBg.GetComponent<UISprite>().height = 200 + (int)btnsBgEnd.transform.localPosition.y + (int)(800 * Vars.screenWid);
		} else {
			dragBg.GetComponent<UISprite>().height = 200 + (int)btnsBgEnd.transform.localPosition.y + (800 * 1);
		}
		
        // Past stage 8 the map springs to the last cleared stage, capped at totalStage - 6 so the
        // view does not scroll beyond the top of the map.
        if(Vars.clearStage > 8){
			int stageNum = Vars.clearStage;
			if(Vars.clearStage > Vars.totalStage - 6)
				stageNum = Vars.totalStage - 6;
            float toY = GameObject.Find("stageBtn_"+stageNum).transform.localPosition.y;
            scroll.GetComponent<SpringPanel>().target.y = -toY;
            scroll.GetComponent<SpringPanel>().enabled = true;
        }

        if(GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED){
            makeMyIcon();
        }

    }

	public void springRepos(){
		scroll.GetComponent<SpringPanel> ().target.y = -150;
		scroll.GetComponent<SpringPanel> ().enabled = true;
	}


	public void selectStage (int stageNum)
	{
		Debug.Log ("selectStage : " + stageNum);
		Vars.stage = stageNum;
		Singleton<Levels>.Instance.Load ();
		stagePanel.SendMessage ("setStage");
		changeMenu (PanelName.Stage);
	}

	public void gotoBattle(){
		if (GooglePlayConnection.state == GPConnectionState.STATE_CONNECTED) {
            Vars.hasInvitation = false;
            Vars.inInGameInvite = false;
            Vars.inviteId = "";
            Singleton<GPGS>.Instance.LoadScore_Battle();
			Application.LoadLevel ("Battle");
		} else {
			SA_Singleton<GooglePlayConnection>.instance.connect();
		}
	}

	public void panelDown(){
		// Each panel swap plays in two steps: the current panel animates down here, and panelUp is
		// expected to bring in changePanelName afterwards.
		getPanel (Vars.currentPanelName).animation.Play ("PanelDown");
		Vars.currentPanelName = Vars.changePanelName;
	}

	public void panelUp(){
		getPanel (Vars.changePanelName).animation.Play ("PanelUp");

		if (Vars.changePanelName == PanelName.Reward) {
			getPanel(Vars.changePanelName).SendMessage("makeList");
		}
	}

	/// <summary>
	/// Asking for the panel already shown does nothing.
	/// </summary>
	public void changeMenu (PanelName panelName)
	{
		if (Vars.currentPanelName == panelName)
			return;
		Vars.changePanelName = panelName;
		panelDown ();
	}

	/// <summary>
	/// Any panel name not listed falls back to the map panel.
	/// </summary>
	GameObject getPanel (PanelName panelName)
	{
		if (panelName == PanelName.Map)
			return mapPanel;
		if (panelName == PanelName.Roulette)
			return roulettePanel;
		if (panelName == PanelName.Bomb)
			return bombPanel;
		if (panelName == PanelName.Shop)
			return shopPanel;
		if (panelName == PanelName.Collection)
			return collectPanel;
		if (panelName == PanelName.Info)
			return helpPanel;
		if (panelName == PanelName.Stage)
			return stagePanel;
		if (panelName == PanelName.Reward)
			return rewardPanel;
		return mapPanel;
	}

	public void notEnough (string kind)
	{
		isNotEnough = true;
		notEnoughPanel.SendMessage ("init", kind, SendMessageOptions.DontRequireReceiver);
	}

	public void closeNotEnough ()
	{
		isNotEnough = false;
	}

	/// <summary>
	/// The recharge clock starts only when it is idle (zero), so using more hearts does not reset a
	/// countdown already running.
	/// </summary>
	public void useHeart(){
		if (Vars.myHeart > 0) {
			Vars.myHeart--;
			PlayerPrefs.SetInt ("myHeart", Vars.myHeart);
			if (Vars.lastHeartChargeTime == 0) {
				Vars.lastHeartChargeTime = curTimeToInt ();
				PlayerPrefs.SetInt ("lastHeartChargeTime", Vars.lastHeartChargeTime);
			}
		} else {
            notEnough("heart");
		}
	}


	/// <summary>
	/// Hearts can go above maxHeart here; reaching the cap stops the recharge clock.
	/// </summary>
	public void addHeart(){
		Vars.myHeart++;
		PlayerPrefs.SetInt ("myHeart", Vars.myHeart);
		if (Vars.myHeart >= Vars.maxHeart) {
			Vars.lastHeartChargeTime = 0;
			PlayerPrefs.SetInt ("lastHeartChargeTime", Vars.lastHeartChargeTime);
		}
	}

	/// <summary>
	/// Shows the countdown, "FULL" at exactly maxHeart, or "+N" for the hearts above the cap.
	/// </summary>
	public string getFillTime(){
		string fillTime = Convert_TimeText ();
		if (Vars.myHeart == Vars.maxHeart) {
			fillTime = "FULL";
		}

		if (Vars.myHeart > Vars.maxHeart) {
			fillTime =  "+" + (Vars.myHeart - Vars.maxHeart).ToString();
		}
		return fillTime;
	}

	/// <summary>
	/// Seconds since a fixed UTC base time, stored in an int so it fits PlayerPrefs.SetInt.
	/// </summary>
	public int curTimeToInt ()
	{
		System.DateTime baseDate = new System.DateTime (2015, 7, 30, 8, 0, 0, System.DateTimeKind.Utc);
		return (int)(System.DateTime.UtcNow - baseDate).TotalSeconds;
	}

	public string Convert_TimeText ()
	{
		// For example, with chargeTime 600, 130 seconds since the last charge leaves 470, shown as
		// 7:50.
		int remainTime = Vars.chargeTime - (curTimeToInt () - Vars.lastHeartChargeTime);
		if (remainTime <= 0) {
			getChargeHeartCount();
			return "0:00";
		}
		int remainSeconds = remainTime % 60;
		int remainMinute = remainTime / 60;

		string timeTxt = string.Format ("{0:0}:{1:00}", remainMinute, remainSeconds);
		return timeTxt;

	}

	/// <summary>
	/// Grants one heart for each full chargeTime that has passed, up to maxHeart per call.
	/// lastHeartChargeTime moves forward by whole periods so any leftover time carries over. Charging
	/// stops at the cap (hearts already above it are kept), and the clock is reset to zero, which marks it idle.
	/// </summary>
	public void getChargeHeartCount ()
	{
		int count = 0;
		for (int i = 0; i < Vars.maxHeart; i++) {
			if (Vars.lastHeartChargeTime + Vars.chargeTime <= curTimeToInt ()) {
				count++;
				Vars.lastHeartChargeTime += Vars.chargeTime;
			}
		}

		Vars.myHeart += count;
		if (Vars.myHeart >= Vars.maxHeart) {
			Vars.myHeart = Mathf.Max(Vars.maxHeart, Vars.myHeart - count);
			Vars.lastHeartChargeTime = 0;
		}
		PlayerPrefs.SetInt ("myHeart", Vars.myHeart);
		PlayerPrefs.SetInt ("lastHeartChargeTime", Vars.lastHeartChargeTime);
	}

	/// <summary>
	/// Escape closes the topmost layer first, in this order: side menu, save panel, exit prompt on
	/// the map, shop results, the not-enough popup, then any other panel returns to the map.
	/// </summary>
	void Update ()
	{
		if (Input.GetKeyDown (KeyCode.Escape)) {
            if(sideMenu.menu_in){
                sideMenu.outMenu();
			}else if (isSaveData){
				closeSaveData();
			}else if (Vars.currentPanelName == PanelName.Map) {
                if (isExit) {
                    GameObject.Find("Panel_Exit").SendMessage("cancel");
                } else {
                    isExit = true;
                    GameObject.Find("Panel_Exit").SendMessage("init");
                }
			} else if (shopPanel.GetComponent<Panel_Shop> ().isBuyComplete) {
				shopPanel.GetComponent<Panel_Shop> ().hideComplete ();
			} else if (shopPanel.GetComponent<Panel_Shop> ().isBuyFailed) {
				shopPanel.GetComponent<Panel_Shop> ().hideFailed ();
			} else if (isNotEnough) {
				notEnoughPanel.GetComponent<Panel_notEnough> ().closeWithOutBtn ();
			} else {
				changeMenu (PanelName.Map);
			}
		}

		// The ranking flag is raised elsewhere and cleared here, so icons are built once for each
		// load.
		if (Singleton<GPGS>.Instance.viewRanking == 1) {
			Singleton<GPGS>.Instance.viewRanking = 0;
			makeFriends();
		}

        if (Input.GetKeyDown(KeyCode.S))
        {
            addHeart();
        }
    }

    Vector2 p1 = new Vector2(0, 0);
    Vector2 p2 = new Vector2(0, 0);

    void startDrag()
    {
        p1.x = Input.mousePosition.x;
        p1.y = Input.mousePosition.y;

        // Turns screen pixels into UI units centred on the screen, 768 * screenWid wide and 1280
        // tall, matching the button positions.
        p1.x = (p1.x - (Screen.width / 2)) * (768 * Vars.screenWid / Screen.width);
        p1.y = (p1.y - (Screen.height / 2)) * (1280f / Screen.height);
    }

    void stopDrag()
    {
        p2.x = Input.mousePosition.x;
        p2.y = Input.mousePosition.y;

        p2.x = (p2.x - (Screen.width / 2)) * (768 * Vars.screenWid / Screen.width);
        p2.y = (p2.y - (Screen.height / 2)) * (1280f / Screen.height);

        if (!checkMove())
        {
            GameObject s = getBtnName();
            if (s != null)
            {
                Debug.Log(s.name);
                s.SendMessage("stageSelect");
            }
        }
    }

    /// <summary>
    /// A press that moved more than 25 UI units counts as a drag, not a tap.
    /// </summary>
    bool checkMove()
    {
        double xy = Mathf.Sqrt((p1.x - p2.x) * (p1.x - p2.x) + (p1.y - p2.y) * (p1.y - p2.y));
        if (xy > 25)
            return true;

        return false;
    }

    /// <summary>
    /// Returns the first stage button whose 120 by 120 box, shifted by the scroll offset on y,
    /// contains the release point.
    /// </summary>
    GameObject getBtnName()
    {
        for (int i = 0; i < btns.Count; i++)
        {
            if (btns[i].transform.localPosition.y - 60 + scroll.transform.localPosition.y < p2.y)
            {
                if (btns[i].transform.localPosition.y + 60 + scroll.transform.localPosition.y > p2.y)
                {
                    if (btns[i].transform.localPosition.x - 60 < p2.x)
                    {
                        if (btns[i].transform.localPosition.x + 60 > p2.x)
                        {
                            return btns[i];
                        }
                    }
                }
            }
        }
        return null;
    }

    void exitCancel()
    {
        isExit = false;
    }

    /// <summary>
    /// The player's own icon is named after the last cleared stage and placed at the next stage's
    /// spot.
    /// </summary>
    void makeMyIcon()
    {

        GameObject child = NGUITools.AddChild(friendBtns, friendIcon);
        child.name = "Friend_" + Vars.clearStage;
        child.transform.localPosition = getIconPosition(Vars.clearStage + 1);
		child.transform.localScale = new Vector3 (1.2f, 1.2f, 1);

        GooglePlayerTemplate template = SA_Singleton<GooglePlayManager>.instance.GetPlayerById(SA_Singleton<GooglePlayManager>.instance.player.playerId);

        //내것도 없을수가 있나..?
        if (template == null)
            return;

        if (template.hasIconImage){
            child.GetComponent<FriendIcon>().loadImg(template.iconImageUrl, template.playerId, Vars.clearStage);
        }else{

            // With no profile image, the last six digits of the player id pick one of 23 fallback
            // icons, so a player always gets the same one.
            int randNum = (int.Parse(template.playerId.Substring(template.playerId.Length - 6, 6)) % 23);

            child.GetComponent<FriendIcon>().loadRandomImg(randomIcons[randNum], template.playerId, Vars.clearStage);
        }
        child.GetComponent<FriendIcon>().isMy();
        child.GetComponent<FriendIcon>().isMy();
    }

    /// <summary>
    /// Falls back to the weekly board when the all-time list is empty, as happens before the first
    /// submit. Players whose score is higher than totalStage are skipped.
    /// </summary>
    void makeFriends()
    {
        Debug.Log("---------------------------------------");
        Debug.Log("---------------------------------------");
        Debug.Log("---------------------------------------");
        Debug.Log("---------------------------------------");
        Debug.Log("---------------------------------------");
        Debug.Log("makeFriends");

        if (Singleton<GPGS>.Instance.loadedLeaderBoard == null)
            return;

        GPBoardTimeSpan UsingBoardTimeSpan = GPBoardTimeSpan.ALL_TIME;
        GPCollectionType UsingCollectionType = GPCollectionType.GLOBAL;
        List<GPScore> response = Singleton<GPGS>.Instance.loadedLeaderBoard.GetScoresList(UsingBoardTimeSpan, UsingCollectionType);
        
        //alltime 보드판에 아직 제출이 안되었을 경우(처음으로입장했을경우) 스코어를 하나도 못받아올수있어.. 
        //시간을 week로 변경해서 줌..

        if(response.Count == 0){

            UsingBoardTimeSpan = GPBoardTimeSpan.WEEK;
            UsingCollectionType = GPCollectionType.GLOBAL;
            response = Singleton<GPGS>.Instance.loadedLeaderBoard.GetScoresList(UsingBoardTimeSpan, UsingCollectionType);
            
        }

        
        if (response.Count < 1)
            return;

        for (int i = 0; i < response.Count; i++)
        {
            GPScore s = response[i];
            
            if (s != null && s.playerId != SA_Singleton<GooglePlayManager>.instance.player.playerId && (int)s.score <= Vars.totalStage
                && SA_Singleton<GooglePlayManager>.instance.GetPlayerById(s.playerId) != null){
                
                // Players on the same stage share one icon, and each additional player is counted
                // with addPlayer.
                if (friendBtns.transform.FindChild("Friend_" + (int)s.score))
                {
                    GameObject icon = friendBtns.transform.FindChild("Friend_" + (int)s.score).gameObject;
                    GooglePlayerTemplate template = SA_Singleton<GooglePlayManager>.instance.GetPlayerById(s.playerId);
                    
                    if (template.hasIconImage){
                        icon.GetComponent<FriendIcon>().loadImg(template.iconImageUrl, template.playerId, (int)s.score);
                    }else{
                        int randNum = (int.Parse(s.playerId.Substring(s.playerId.Length - 6, 6)) % 23);

                        icon.GetComponent<FriendIcon>().loadRandomImg(randomIcons[randNum], template.playerId, (int)s.score);
                    }

                    icon.GetComponent<FriendIcon>().addPlayer();
                }else{
                    GooglePlayerTemplate template = SA_Singleton<GooglePlayManager>.instance.GetPlayerById(s.playerId);
                    GameObject child = NGUITools.AddChild(friendBtns, friendIcon);
                    
                    child.name = "Friend_" + (int)s.score;
                    child.transform.localPosition = getIconPosition((int)s.score + 1);
					child.transform.localScale = new Vector3 (1.2f, 1.2f, 1);

                    if (template.hasIconImage){
                        child.GetComponent<FriendIcon>().loadImg(template.iconImageUrl, template.playerId, (int)s.score);
                    }else{
                        int randNum = (int.Parse(s.playerId.Substring(s.playerId.Length - 6, 6)) % 23);

                        child.GetComponent<FriendIcon>().loadRandomImg(randomIcons[randNum], template.playerId, (int)s.score);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Repeats the stage layout from makeStageBtn, but starts 40 units lower so icons sit just
    /// under their stage. It must stay in step with the offsets and row rule there.
    /// </summary>
    public Vector3 getIconPosition(int stageNum)
    {
        //20, 250
        //130, -130
        //-250, -20
        int[] stageX = new int[] { 20, 250, 130, -130, -250, -20, 250, 20, -130, 130, -20, -250 };

        float stageY = -510;

        int stageXCount = 0;

        int stageYCount = 0;

        for (int i = 1; i < stageNum; i++)
        {
            stageXCount++;
            if (stageXCount == stageX.Length)
            {
                stageXCount = 0;
            }

            stageYCount++;
            if (stageYCount == 2)
            {
                stageYCount = 0;
                stageY += 150 * Vars.screenWid;
            }
         }

        return new Vector3(stageX[stageXCount] * Vars.screenWid, stageY, 0);
    }

    /// <summary>
    /// Only one friend list panel exists at a time. It opens 198 units below the icon and is never
    /// placed lower than -430.
    /// </summary>
    public void makeFriendBigIcon(List<string> ids, Vector3 pos, int friendStage){

        if(GameObject.Find("Panel_Friend")){
            Destroy(GameObject.Find("Panel_Friend"));
        }


        GameObject child = NGUITools.AddChild(friendBtns, friendPanel);
        child.name = "Panel_Friend";
        child.transform.localPosition = new Vector3(0, pos.y - 198, 0);

        if (child.transform.localPosition.y < -430)
            child.transform.localPosition = new Vector3(0, -430, 0);

        child.GetComponent<FriendBigList>().init(ids, friendStage, pos.x);
    }

    public void saveData(){
        isSaveData = true;

        saveDataPanel.transform.localPosition = new Vector3(0, 0, 0);
    }

	/// <summary>
	/// The save panel is hidden by moving it off screen instead of deactivating it.
	/// </summary>
	public void closeSaveData(){
		isSaveData = false;
        saveDataPanel.transform.localPosition = new Vector3(-4000, 0, 0);
    }

}
