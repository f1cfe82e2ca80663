/*
 * Runs one networked two-player bubble-shooter match in Unity. It handles matchmaking and
 * invitations through GooglePlayRTM and repeatedly sends a "STAGE=" message to the opponent until
 * both sides hold a nonzero stage number, then builds the level from their sum. During play,
 * Update turns touches into an aim angle and FixedUpdate advances the fired bubble until checkColl
 * or the top line stops it. parkBubble then snaps the bubble into the BubbleGrid and reports the
 * cell to the opponent, after which OnChain, RemoveBubbles, OnUnlink and resetShooter run in that
 * order while isFire and isCollCheck block new shots. WinOrLose, peer-loss events and exitGame end
 * the match through winCallback or loseCallback, and _gameEnd lets only the first of these take
 * effect.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class BattleManager : MonoBehaviour {
    public RTMManager       manager;
    public GameObject       rankingPanel;
    public GameObject       gameEndPanel;
    public GameObject       exitPanel;
    public GameObject       uiPanel;
    public PlayerInfo       myIcon;
    public PlayerInfo       guestIcon;
    public Panel_bubble_guest guestPanel;
    public GameObject       searchLoading;
    public Panel_UI_Bottom  bottomUI;


    /// <summary>
    /// True from receiveGuestStage until setGameEnd; Update and FixedUpdate do nothing for play
    /// while it is false, and startPlay ignores further opponent data while it is true.
    /// </summary>
    private bool _isGameStart = false;

	/// <summary>
	/// Per-physics-step velocity of the fired bubble, set in startFire; getShooterPosition flips
	/// the sign of _dx on a wall bounce and parkBubble steps back by half of each.
	/// </summary>
	private float _dx, _dy;
	/// <summary>
	/// Breadth-first search flags shared by GetChain and GetUnlinked, allocated in startPlay and
	/// cleared by ClearVisitedList before each search.
	/// </summary>
	private bool[,] _visited;

	/// <summary>
	/// Set by setGameEnd and cleared only in startPlay, so winCallback and loseCallback act once
	/// per match.
	/// </summary>
	private bool _gameEnd;

	private BubbleGrid _grid;
    public Bubble shooter;
    public Bubble next;

    /// <summary>
    /// Bubble used as the lowest point of the board by bubbleArrangeCheck and WinOrLose; its
    /// "bubble_row_col" name is parsed to get its row, so it must point at a bubble still carrying
    /// that name.
    /// </summary>
    private Bubble lastBubble;
    
    public GameObject   bubblePanel;
    public GameObject   bubblePrefab;
    public GameObject   effectPanle;
    public GameObject   popEffect;

    public GameObject   endLine;
    public GameObject   loading;

    public UISprite rect;
    private LBRect boundRect;
    public CannonScript cannon;
    /// <summary>
    /// Raised by getShooterPosition when the bubble reaches the top line; shooterPosition parks the
    /// bubble on the next step that sees it.
    /// </summary>
    private bool isPark = false;
    private bool isPause = false;

    /// <summary>
    /// True while a bubble is in flight; together with isCollCheck it blocks aiming and firing in
    /// Update.
    /// </summary>
    public bool isFire = false;
    /// <summary>
    /// True from the start of parkBubble until resetShooter; while set, FixedUpdate stops moving
    /// the shooter and Update ignores touches.
    /// </summary>
    public bool isCollCheck = false;

    /// <summary>
    /// Chooses the branch in RemoveBubbles and what follows: a chain removal continues into
    /// OnUnlink, an unlink removal ends with resetShooter.
    /// </summary>
    private enum RemoveType {
        ChainRemoval,
        UnlinkRemoval
    }

    /// <summary>
    /// Degrees, measured like Mathf.Atan2 from the positive x axis; 90 fires straight along +y.
    /// </summary>
    private float shootingAngle = 90;
    /// <summary>
    /// Fraction of two radii at which checkColl counts contact, so 0.8 means centers closer than
    /// 1.6 radii.
    /// </summary>
    private float collisionEpsilon = 0.8f;
    private float loadingTime = 0.15f;

    /// <summary>
    /// This side's random stage number; 0 means not chosen yet, and receiveGuestStage adds
    /// guestStage to it before building the level.
    /// </summary>
    private int stage;
    private int guestStage;

    public UILabel stageTestLabel;

    public int timeBeforeNewRoot = 5;

    public bool isFullGame = false;

    /// <summary>
    /// Marks that a match has ended since the last leaveRoom, which uses it to decide whether to
    /// offer an interstitial ad.
    /// </summary>
    bool isGamePlay = false;
    int testNum = 0;
    /// <summary>
    /// Multiplies each object's x scale by Vars.screenWid, keeping y and setting z to 0; calling it
    /// twice on the same objects compounds the factor.
    /// </summary>
    public void resize(GameObject[] obj)
    {
        for (int i = 0; i < obj.Length; i++)
        {
            obj[i].transform.localScale = new Vector3(obj[i].transform.localScale.x * Vars.screenWid, obj[i].transform.localScale.y, 0);
        }
    }

    /// <summary>
    /// Same as resize but for x position, so an object at x = 100 with screenWid 0.9 moves to x =
    /// 90.
    /// </summary>
    public void repos(GameObject[] obj)
    {
        for (int i = 0; i < obj.Length; i++)
        {
            obj[i].transform.localPosition = new Vector3(obj[i].transform.localPosition.x * Vars.screenWid, obj[i].transform.localPosition.y, 0);
        }
    }

    void Awake()
    {
        // A screenWid of 0 is taken to mean the shared variables are not loaded yet, so LoadVars
        // is initialised and the sound source is created once here.
        if (Vars.screenWid == 0)
        {
            Singleton<LoadVars>.Instance.Init();

            GameObject _snd = Instantiate(Resources.Load("soundSource", typeof(GameObject)))as GameObject;
            _snd.name = "soundSource";
        }
    }

    public void reset() {
        rankingPanel.animation.Play("PanelUp");
        guestIcon.gameObject.SetActive(false);
        guestPanel.gameObject.SetActive(false);

        searchLoading.SetActive(false);

        resetGrid();

    }

    // Use this for initialization
    void Start()
    {
        loading.SetActive(false);

        // Scales the UI panel uniformly in x and y only when the width factor is below 1; larger
        // factors leave it unchanged.
        if (Vars.screenWid < 1)
        {
            uiPanel.transform.localScale = new Vector3(Vars.screenWid, Vars.screenWid, 0);
        }

        // The BubbleGrid must sit on the same GameObject as this component.
        _grid = GetComponent<BubbleGrid>();

        myIcon.setMyIcon();
        cannon.isBattle();
        guestIcon.gameObject.SetActive(false);
        guestPanel.gameObject.SetActive(false);

        searchLoading.SetActive(false);

        resetGrid();
        // Delayed by one second before invitations are checked.
        Invoke("hasInvite", 1);

        Singleton<AudioManager>.Instance.PlayMusic(Vars.sound.getSnd("bgm_main"), 0.5f);

    }

    /// <summary>
    /// A pending invitation opens the inbox UI; otherwise a stored in-game invite is accepted
    /// directly.
    /// </summary>
    void hasInvite()
    {
        if (Vars.hasInvitation)
        {
            Vars.hasInvitation = false;
            inviteCheck();
        }
        else if (Vars.inInGameInvite)
        {
            inGameInvite();
        }
    }

    /// <summary>
    /// Clears the stored id and flag after accepting so hasInvite does not accept the same invite
    /// again.
    /// </summary>
    public void inGameInvite()
    {
        SA_Singleton<GooglePlayRTM>.instance.AcceptInvitation(Vars.inviteId);
        Vars.inviteId = string.Empty;
        Vars.inInGameInvite = false;
    }

    public void autoMatch()
    {
        // Requests exactly one opponent for the match.
        int min_players = 1; int max_players = 1; //Play with random players
        SA_Singleton<GooglePlayRTM>.instance.FindMatch(min_players, max_players);

        findMatch();
    }

    public void findMatch() {
        Debug.Log("battleManager -- findMatch");
        searchLoading.SetActive(true);
    }

    public void invite()
    {
        SA_Singleton<GooglePlayRTM>.instance.OpenInvitationBoxUI(1, 1);
    }

    public void inviteCheck()
    {
        SA_Singleton<GooglePlayRTM>.instance.OpenInvitationInBoxUI();
    }

    /// <summary>
    /// Shows the opponent's icon and mirror panel and hides the search spinner once a peer is
    /// found.
    /// </summary>
    public void connecting()
    {
        Debug.Log("battleManager -- connecting");

        guestIcon.gameObject.SetActive(true);
        guestIcon.reset();
        guestPanel.gameObject.SetActive(true);
        guestPanel.init();

        searchLoading.SetActive(false);
    }

    /// <summary>
    /// Starts the stage handshake: both stage numbers are zeroed, sendData begins after a second
    /// and checkStage polls once per second until both sides are known.
    /// </summary>
    public void sendMyData()
    {
        cannon.gameObject.SetActive(false);
        Debug.Log("battleManager -- sendMyData");

        stage = 0;
        guestStage = 0;

        Invoke("sendData", 1);
        InvokeRepeating("checkStage", 1, 1);
    }

    void checkStage()
    {
        if (guestStage != 0 && stage != 0)
        {
            // CancelInvoke without arguments stops every pending Invoke on this component, which
            // ends both the self-rescheduling sendData loop and the checkStage polling.
            CancelInvoke();
            receiveGuestStage();
        }
    }

    /// <summary>
    /// Resends this player's data every second, first waiting for the RTM room to become active.
    /// </summary>
    void sendData()
    {
        if (SA_Singleton<GooglePlayRTM>.instance.currentRoom.status != GP_RTM_RoomStatus.ROOM_STATUS_ACTIVE)
        {
            Invoke("sendData", 1);
            return;
        }
        // Random.Range(0, 38) on ints yields 0 to 37; a roll of 0 leaves stage at 0, so the next
        // call rolls again and checkStage keeps waiting.
        if (stage == 0) {
            stage = UnityEngine.Random.Range(0, 38);
        }
        // Comma-separated fields: stage, country code, wins, losses, points, player name, then the
        // icon URL or "none".
        string str = "STAGE=" + stage + "," + getCountryCode() + "," + Vars.win + "," 
                              + Vars.lose + "," + Vars.point + "," + SA_Singleton<GooglePlayManager>.instance.player.name;

        if (SA_Singleton<GooglePlayManager>.instance.player.hasIconImage)
        {
            str += "," + SA_Singleton<GooglePlayManager>.instance.player.iconImageUrl;
        }
        else      
        {
            str += ",none";
        }

        manager.sendMessage(str);

        // Scheduled again unconditionally; only the CancelInvoke in checkStage stops this loop.
        Invoke("sendData", 1);
    }

    /// <summary>
    /// Handles the opponent's player data; the first comma-separated field must parse as an integer
    /// stage, and the whole string is passed to the guest icon.
    /// </summary>
    public void startPlay(string data) {
        if (_isGameStart)
        {
            return;
        }
        Singleton<AudioManager>.Instance.PlayMusic(Vars.sound.getSnd("bgm_play"), 0.5f);
        string[] s_data = data.Split(","[0]);
        // Only the first message that sets a nonzero guestStage is kept; a guest stage of 0 leaves
        // guestStage at 0, so a later message replaces it.
        if (guestStage == 0)
        {
            guestStage = int.Parse(s_data[0]);
            guestIcon.setGuest(data);

            // Extra rows beyond GameConfig.rows leave room for parked bubbles. The visited flags are only
            // cleared for the first GameConfig.rows rows.
            _visited = new bool[GameConfig.rows + 20, GameConfig.cols];
            timeBeforeNewRoot = 5;
            _gameEnd = false;
        }
    }

    /// <summary>
    /// Runs once both stage numbers are nonzero and starts the match.
    /// </summary>
    void receiveGuestStage() {
        loading.SetActive(false);

        cannon.gameObject.SetActive(true);
        cannon.setAngle(0);

        _isGameStart = true;

        // The label shows both parts before they are summed; for example 12 and 7 display as "12
        // +  7" and stage becomes 19.
        stageTestLabel.text = stage + "  +  " + guestStage;

        stage += guestStage;

        makeLevel();
        rankingPanel.animation.Play("PanelDown");

        gameEndPanel.SendMessage("resetGuest");

        // Both parts are zeroed so the next sendMyData handshake starts fresh.
        stage = 0;
        guestStage = 0;
    }


    public void guestMatch(string str) {
        guestPanel.receiveData(str);
    }

    /// <summary>
    /// A peer leaving during play counts as a non-full win for this side; the opponent slot on the
    /// end panel is cleared either way.
    /// </summary>
    public void peersDisconnected() {
        Debug.Log("peersDisconnected");
        if (_isGameStart) {
            winCallback(false);
        }
        gameEndPanel.SendMessage("outGuest");
    }

	public void peerLeft() {	
        Debug.Log("peerLefts");  
        if (_isGameStart) {
            gameEndPanel.SendMessage("outGuest");
            winCallback(false);
        }
        gameEndPanel.SendMessage("outGuest");
	}

	/// <summary>
	/// Destroys every bubble in the first GameConfig.rows rows, resets the grid and hides the
	/// shooter and next sprites until makeLevel shows them again.
	/// </summary>
	public void resetGrid () {
		for (int row = GameConfig.rows - 1; row >= 0; row--) {
			for (int col = 0; col < GameConfig.cols; col++) {
				Bubble b = _grid.Get(row, col);
				if (b != null) {
					_grid.Remove(new Index(row, col));
					Destroy(b.gameObject);
				}
			}
		}
		_grid.Reset();

        shooter.gameObject.GetComponent<UISprite>().enabled = false;
        next.gameObject.GetComponent<UISprite>().enabled = false;

	}

    /// <summary>
    /// Builds the board from the combined stage: loads level data, places the top boundary and
    /// fills the grid and the opponent's mirror panel.
    /// </summary>
    public void makeLevel() {


        // Combined stages are offset by 900; for a combined stage of 19, Levels loads stage 919.
        Vars.stage = 900 + stage;
        Debug.Log(Vars.stage);

        Singleton<Levels>.Instance.Load();

        // Mathf.Sqrt(3) * radius is the vertical spacing between rows of packed circles, so this
        // is the height of totalLine rows.
        GameConfig.startPosY = Mathf.Sqrt(3) * GameConfig.radius * Levels.totalLine;

        rect.height = 100;
        rect.transform.localPosition = new Vector3(0, GameConfig.startPosY + GameConfig.radius - 100, 0);
        endLine.transform.localPosition = rect.transform.localPosition + new Vector3(0, 5, 0);

        // Grid cells are positioned relative to this rect's left edge and y; bubbleArrangeCheck
        // rebuilds it when the rect moves.
        boundRect = new LBRect(-rect.width / 2, rect.transform.localPosition.y, rect.width, 0);


        for (int row = 0; row < GameConfig.rows; row++)
        {
            for (int col = 0; col < GameConfig.cols; col++)
            {
                // A level value of 0 means an empty cell.
                int charType = Levels.bubbles[row, col];

                if (charType != 0)
                {
                    Bubble b = NGUITools.AddChild(bubblePanel, bubblePrefab).GetComponent<Bubble>();
                    b.setImg((int)Bubble.CharToType(charType));

                    b.gameObject.transform.localPosition = Misc.IndexToPosition(boundRect, new Index(row, col));

                    _grid.Set(row, col, b);

                    // The "bubble_row_col" name is parsed later by parkBubble and
                    // bubbleArrangeCheck.
                    b.name = "bubble_"+row+"_"+col;

                    // After the loop this is the last placed bubble in row-major order: the
                    // highest occupied row, rightmost in that row.
                    lastBubble = b;
                    guestPanel.setBubble(row, col, (int)Bubble.CharToType(charType));
                }
            }
        }

        shooter.gameObject.GetComponent<UISprite>().enabled = true;
        next.gameObject.GetComponent<UISprite>().enabled = true;

        // Shooter and next colors are drawn only from types still on the board.
        List<Bubble.Type> uniqueTypes = _grid.GetAllUniqueTypes();

        shooter.GetRandomColorFromList(uniqueTypes);
        shooter.gameObject.transform.localScale = new Vector3(1.2f, 1.2f, 1);

        cannon.setPointImg((int)shooter.type);

        next.GetRandomColorFromList(uniqueTypes);

        if (bubbleArrangeCheck())
        {
        }

    }

    /// <summary>
    /// Ignored while a bubble is already in flight; the shooter drops from its enlarged 1.2 scale
    /// to 1.
    /// </summary>
    void startFire() {

        if (isFire) {
            return;
        }

        shooter.gameObject.transform.localScale = new Vector3(1, 1, 1);
        isFire = true;
        isPark = false;
        // Per-step velocity from the aim angle. At 90°, dx is 0 and dy is GameConfig.bubbleSpeed.
        _dx = Mathf.Cos(shootingAngle * Mathf.Deg2Rad) * GameConfig.bubbleSpeed;
        _dy = Mathf.Sin(shootingAngle * Mathf.Deg2Rad) * GameConfig.bubbleSpeed;
    }

    /// <summary>
    /// One physics step of the flight: a bubble that touches nothing moves on, while contact or a
    /// stop condition parks it.
    /// </summary>
    void shooterPosition() {
        if (!checkColl(shooter.transform.localPosition, collisionEpsilon))
        {            
            // THUNDER, FIRE and cat-boom bubbles also park once y exceeds 530 without needing
            // contact.
            if(shooter.type == Bubble.Type.THUNDER)
            {
                if (shooter.transform.localPosition.y > 530)
                {
                    isFire = false;
                    StartCoroutine(parkBubble());
                }
            }
            else if (shooter.type == Bubble.Type.FIRE)
            {
                if (shooter.transform.localPosition.y > 530)
                {
                    isFire = false;
                    StartCoroutine(parkBubble());
                }
            }
            if (shooter.isCatBoom)
            {
                if (shooter.transform.localPosition.y > 530)
                {
                    isFire = false;
                    StartCoroutine(parkBubble());
                }
            }

            // isPark was set on the previous step when the bubble reached the top line.
            if (isPark)
            {
                isPark = false;
                isFire = false;

                StartCoroutine(parkBubble());
            }
            shooter.transform.localPosition = getShooterPosition();                
        }
        else {
            // Contact with any bubble ends the flight at the current position.
            isFire = false;
            StartCoroutine(parkBubble());
        }
    }

	/// <summary>
	/// Scans every occupied cell of the first GameConfig.rows rows and reports contact with the
	/// first bubble close enough.
	/// </summary>
	public bool checkColl(Vector3 shooterPosition, float epsilon) {
		for (int row = GameConfig.rows - 1; row >= 0; row--) {
			for (int col = 0; col < GameConfig.cols; col++) {
				Bubble b = _grid.Get(row, col);
				if (b != null) {
					Vector3 obstaclePosition = b.gameObject.transform.localPosition;
					if (IsCloseEnough(shooterPosition, obstaclePosition, epsilon)) {
                        // Contact with a thorn bubble sets the shooter's score to 0 before
                        // reporting the hit.
                        if (b.isThorn)
                        {
                            shooter.setScore(0);
							return true;
                        }
						return true;
					}
				}
			}
		}
		return false;
	}

	/// <summary>
	/// Euclidean center distance against a threshold; with radius 30 and epsilon 0.8 the threshold
	/// is 2 * 30 * 0.8 = 48.
	/// </summary>
	private bool IsCloseEnough(Vector3 pos1, Vector3 pos2, float collisionEpsilon) {
		float dx = pos1.x - pos2.x;
		float dy = pos1.y - pos2.y;
		float distance = Mathf.Sqrt(dx * dx + dy * dy);
		float requiredMinDistance = 2 * GameConfig.radius * collisionEpsilon;
		return distance <= requiredMinDistance;
	}

    /// <summary>
    /// Returns the next flight position; a side bounce flips _dx but the returned x is not clamped,
    /// so the bubble moves back on the following step.
    /// </summary>
    Vector3 getShooterPosition() {

        float newX = shooter.transform.localPosition.x + _dx;
        float newY = shooter.transform.localPosition.y + _dy;
        
        if (newX > GameConfig.LeftBound) {
            _dx *= -1;
            if (Vars.snd == 1)
            {
                Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_rebound"), 0.3f);
            }
        }
        if (newX < GameConfig.RightBound) {
            _dx *= -1;
            if (Vars.snd == 1)
            {
                Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_rebound"), 0.3f);
            }
        }
        // Keeps the bubble two radii below the boundary rect and signals shooterPosition to park
        // it there.
        if (newY > rect.transform.localPosition.y - GameConfig.radius * 2) {
            newY = rect.transform.localPosition.y - GameConfig.radius * 2;
            isPark = true;
        }

        return new Vector3(newX, newY, 0);
    }

    /// <summary>
    /// Settles the shot: finds a free cell, reports it to the opponent, creates a grid bubble
    /// there, hides the shooter, then after 0.2 seconds checks for a chain.
    /// </summary>
    IEnumerator parkBubble()
    {
        Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_collision"), 1);

        // Set first so FixedUpdate stops moving the shooter while this coroutine and the removals
        // run.
        isCollCheck = true;

        Index idx = Misc.PositionToIndex(boundRect, shooter.transform.localPosition);

        // While the target cell is already taken, the bubble steps back half a frame's move along
        // its path and the index is recomputed.
        while (_grid.Get(idx) != null)
        {
            float newX = shooter.transform.localPosition.x - _dx / 2;
            float newY = shooter.transform.localPosition.y - _dy / 2;
            shooter.transform.localPosition = new Vector3(newX, newY, 0);
            
            idx = Misc.PositionToIndex(boundRect, shooter.transform.localPosition);
        }

        // Tells the opponent where the bubble landed: the cell it is set in.
        string str = "PARKBUBBLE=" + idx.row + "," + idx.col + "," + (int)shooter.type;
        manager.sendMessage(str);

        // A new bubble object is created for the cell; the shooter itself stays reusable and is
        // only hidden via alpha 0.
        Bubble b = NGUITools.AddChild(bubblePanel, bubblePrefab).GetComponent<Bubble>();
        b.setImg((int)shooter.type);

        b.gameObject.transform.localPosition = Misc.IndexToPosition(boundRect, idx);

        _grid.Set(idx.row, idx.col, b);

        b.name = "bubble_" + idx.row + "_" + idx.col;

        // The shooter keeps the parked type, which GetChain reads as the chain color.
        shooter.gameObject.transform.localPosition = b.gameObject.transform.localPosition;
        shooter.GetComponent<UISprite>().alpha = 0;

        // lastBubble moves to the new bubble if its row is higher, or the row is equal and its
        // column is larger; for example a bubble parked at row 9 replaces one at row 8.
        string[] tempSplit = lastBubble.name.Split("_"[0]);
        if (idx.row > int.Parse(tempSplit[1]))
        {
            lastBubble = b;
        }
        else if (idx.row == int.Parse(tempSplit[1]))
        {
            if (idx.col > int.Parse(tempSplit[2]))
            {
                lastBubble = b;
            }
        }

        // Each neighbour reacts with a direction code from 1 to 6.
        bling(idx);

        yield return new WaitForSeconds(0.2f);

        OnChain(idx);
    }

    /// <summary>
    /// Plays a reaction on the up to six neighbours of a cell; the neighbour columns depend on row
    /// parity because odd and even rows are offset.
    /// </summary>
    void bling(Index idx) {

        Bubble b = _grid.Get(idx.row, idx.col);        

        //하
        if (idx.row > 0)
        {
            // From an odd row, the neighbours in row - 1 are columns col and col + 1 (codes 1 and
            // 2); from an even row they are col - 1 and col.
            if (idx.row % 2 == 1)
            {
                b = _grid.Get(idx.row - 1, idx.col);
                if (b != null)
                {
                    b.bling(1);
                }

                // Column col + 1 is read only while col is below 10.
                if (idx.col < 10)
                {
                    b = _grid.Get(idx.row - 1, idx.col + 1);
                    if (b != null)
                    {
                        b.bling(2);
                    }
                }
            }
            else
            {
                if (idx.col > 0)
                {
                    b = _grid.Get(idx.row - 1, idx.col - 1);
                    if (b != null)
                    {
                        b.bling(1);
                    }
                }

                b = _grid.Get(idx.row - 1, idx.col);
                if (b != null)
                {
                    b.bling(2);
                }
            }                        
        }
        //우
        if (idx.col < 10)
        {
            b = _grid.Get(idx.row, idx.col + 1);
            if (b != null)
            {
                b.bling(3);
            }
        }
        //상
        if (idx.row % 2 == 1)
        {
            // From an odd row the neighbours in row + 1 are col (code 4) and col + 1 (code 5);
            // even rows use col - 1 and col.
            b = _grid.Get(idx.row + 1, idx.col);
            if (b != null)
            {
                b.bling(4);
            }

            b = _grid.Get(idx.row + 1, idx.col + 1);
            if (b != null)
            {
                b.bling(5);
            }
        }
        else {
            if (idx.col > 0)
            {
                b = _grid.Get(idx.row + 1, idx.col - 1);
                if (b != null)
                {
                    b.bling(4);
                }
            }            

            b = _grid.Get(idx.row + 1, idx.col);
            if (b != null) {
                b.bling(5);
            }
        }
        //좌
        if (idx.col > 0) {

            b = _grid.Get(idx.row, idx.col - 1);
            if (b != null)
            {
                b.bling(6);
            }

        }
    }

    /// <summary>
    /// A chain of three or more including the parked bubble is removed, which also leads to the
    /// unlink check; a shorter chain goes straight to resetShooter.
    /// </summary>
    void OnChain(Index index)
    {
        List<Index> bubbles = GetChain(index);

        if (bubbles.Count >= 3)
        {
            StartCoroutine(RemoveBubbles(bubbles, RemoveType.ChainRemoval, index));
        }
        else
        {
            resetShooter();            
        }
    }

    /// <summary>
    /// Only the first GameConfig.rows rows are cleared, which covers every cell the searches can
    /// mark since IsIndexValid limits them to that range.
    /// </summary>
    void ClearVisitedList()
    {
        for (int row = 0; row < GameConfig.rows; row++)
        {
            for (int col = 0; col < GameConfig.cols; col++)
            {
                _visited[row, col] = false;
            }
        }
    }

    /// <summary>
    /// Breadth-first search over same-type neighbours from the parked cell, marking each reached
    /// bubble as Linked; the result includes the start cell.
    /// </summary>
    List<Index> GetChain(Index startIndex)
    {
        // The chain color comes from the shooter, which still holds the parked bubble's type.
        Bubble b = shooter;
        Bubble.Type type = b.type;

        List<Index> res = new List<Index>();
        ClearVisitedList();

        List<Index> q = new List<Index>();
        q.Add(startIndex);
        _visited[startIndex.row, startIndex.col] = true;

        // q acts as a FIFO queue via RemoveAt(0); cells are marked visited when queued so none is
        // queued twice.
        while (q.Count != 0)
        {
            Index cur = q[0];
            q.RemoveAt(0);

            _grid.Get(cur.row, cur.col).setRemoveType(Bubble.RemoveType.Linked);

            res.Add(cur);
            Index[] neighbours = Misc.GetNeighbours(cur);

            foreach (Index nx in neighbours)
            {

                if (InNewChain(nx, type))
                {
                    q.Add(nx);
                    _visited[nx.row, nx.col] = true;
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Bounds check against the grid's GameConfig.rows by GameConfig.cols range.
    /// </summary>
    bool IsIndexValid(Index index)
    {
        if (index.row < 0 || index.row >= GameConfig.rows) return false;
        if (index.col < 0 || index.col >= GameConfig.cols) return false;

        return true;
    }

    bool InNewChain(Index next, Bubble.Type type)
    {
        if (IsIndexValid(next) && !_visited[next.row, next.col] && _grid.Get(next) != null)
        {
            Bubble b = _grid.Get(next);

            // None never chains, so typeless shots only pop the cell they occupy when a chain of
            // three or more forms.
            if (type != Bubble.Type.None && b.type == type)
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Removes every bubble left without a path to row 0 after a chain removal.
    /// </summary>
    void OnUnlink(Index index)
    {
        List<Index> bubbles = GetUnlinked();
        StartCoroutine(RemoveBubbles(bubbles, RemoveType.UnlinkRemoval, index));
    }

    /// <summary>
    /// Breadth-first search from the non-thorn bubbles in row 0 through non-thorn neighbours; every
    /// non-thorn bubble it does not reach is marked Unlinked and returned.
    /// </summary>
    List<Index> GetUnlinked()
    {
        List<Index> q = new List<Index>();
        ClearVisitedList();

        for (int col = 0; col < GameConfig.cols; col++)
        {
            if (_grid.Get(0, col) != null && !_grid.Get(0,col).isThorn)
            {
                q.Add(new Index(0, col));
                _visited[0, col] = true;
            }
        }

        while (q.Count != 0) {
            Index cur = q[0];
            q.RemoveAt(0);

            Index[] neighbours = Misc.GetNeighbours(cur);


            foreach (Index nx in neighbours) {
                if (IsIndexValid(nx) && !_visited[nx.row, nx.col] && _grid.Get(nx) != null)
                {
                    // Thorn bubbles are never entered, so they block the path to bubbles behind
                    // them, while thorns themselves are never returned for removal.
                    if (!_grid.Get(nx).isThorn)
                    {
                        q.Add(nx);
                        _visited[nx.row, nx.col] = true;
                    }
                }
            }
        }

        List<Index> res = new List<Index>();
        // Recomputed during the scan as the last remaining bubble in row-major order, so it is the
        // lowest-drawn survivor used by WinOrLose and bubbleArrangeCheck.
        lastBubble = null;
        for (int row = 0; row < GameConfig.rows; row++)
        {
            for (int col = 0; col < GameConfig.cols; col++)
            {
                if (_grid.Get(row, col) != null && !_visited[row, col])
                {
                    if (!_grid.Get(row, col).isThorn)
                    {
                        _grid.Get(row, col).setRemoveType(Bubble.RemoveType.Unlinked);
                        res.Add(new Index(row, col));
                    }
                }
                else if (_grid.Get(row, col) != null)
                {
                    lastBubble = _grid.Get(row, col);
                }
            }
        }

        return res;
    }

    /// <summary>
    /// Removes the given cells one by one, then continues the settle sequence: 0.3 seconds after a
    /// chain removal it runs OnUnlink, and after an unlink removal it calls resetShooter.
    /// </summary>
    IEnumerator RemoveBubbles(List<Index> bubbles, RemoveType type, Index index)
    {
        for (int i = 0; i < bubbles.Count; i++)
        {
            Bubble b = _grid.Get(bubbles[i]);

            // Cells already emptied, or bubbles already renamed "ball_fall" by an earlier removal,
            // are skipped with the same short delay.
            if (b == null || b.gameObject.name.Contains("fall"))
            {
                yield return new WaitForSeconds(0.05f);
            }            
            else if (type == RemoveType.ChainRemoval)
            {
                // An ice bubble in a chain loses its ice but stays in the grid.
                if (b.isIce)
                {
                    Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_ice"));
                    b.removeIce();
                }
                else
                {
                    Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_chain"), 0.3f);
                    getScore(b.gameObject);
                    // Renaming marks the object as removed for the skip check above; removed
                    // bubbles no longer carry the "bubble_row_col" name.
                    b.gameObject.name = "ball_fall";
                    _grid.Remove(bubbles[i]);
                }
                yield return new WaitForSeconds(0.05f);
            }
            else
            {
                // Unlinked bubbles fall together with no delay between them.
                Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_unchain"));
                getScore(b.gameObject);
                b.gameObject.name = "ball_fall";
                FallEffect fall = b.gameObject.AddComponent<FallEffect>();
                fall.gravity = 3;
                // First and last bubbles leave at fixed angles 15 and 165; the rest get a random
                // angle between 15 and 175.
                if (i == 0)
                {
                    fall.initialAngle = 15;
                }
                else if (i == bubbles.Count - 1)
                {
                    fall.initialAngle = 165;
                }
                else
                {
                    fall.initialAngle = Random.Range(15f, 175f);
                }
                // Random.Range(10f, 20f) / 100 gives an initial velocity from 0.1 to 0.2.
                fall.initialVelocity = Random.Range(10f, 20f)/100f;

                if (!b.gameObject.name.Contains("ball_fall"))
                {
                    Rigidbody rig = b.gameObject.AddComponent<Rigidbody>();
                    rig.useGravity = false;
                }
                _grid.Remove(bubbles[i]);
            }
        }
        // Because GetUnlinked recomputes lastBubble before resetShooter runs, lastBubble never
        // ends up pointing at a bubble removed here.
        if (type == RemoveType.ChainRemoval)
        {
            yield return new WaitForSeconds(0.3f);

            OnUnlink(index);
        }
        else
        {
            resetShooter();
        }
    }

    /// <summary>
    /// Spawns a score popup at the bubble's position with the bubble's score, then asks the bubble
    /// to remove itself after its delay.
    /// </summary>
    void getScore(GameObject obj)
    {
        GameObject _popup = NGUITools.AddChild(effectPanle, popEffect);
        _popup.SendMessage("setScoreTxt", obj.GetComponent<Bubble>().score, SendMessageOptions.DontRequireReceiver);
        _popup.transform.localPosition = obj.transform.localPosition;
        _popup.transform.localScale = new Vector3(1.3f, 1.3f, 1);
        obj.GetComponent<Bubble>().removeDelay();
    }

    /// <summary>
    /// Ends the settle sequence: adjusts the boundary, loads the next shot, checks for match end
    /// and reenables shooting.
    /// </summary>
    void resetShooter() {

        if (bubbleArrangeCheck())
        {
        }

        // Clearing this allows Update to take touches and FixedUpdate to move the next shot.
        isCollCheck = false;

        

        List<Bubble.Type> uniqueTypes = _grid.GetAllUniqueTypes();
        // The queued next bubble is promoted only if its type can still match on the board or it
        // is a cat boom; otherwise the shooter gets a fresh color from the types still present.
        if (_grid.checkMatch(next.type) || next.isCatBoom)
        {
            shooter.setImg((int)next.type);
            cannon.setPointImg((int)shooter.type);
        }
        else {
            shooter.GetRandomColorFromList(uniqueTypes);
        }
        next.GetRandomColorFromList(uniqueTypes);

        // Every shot starts from the fixed start position at 1.2 scale and full alpha.
        shooter.transform.localPosition = GetShooterStartPosition();
        shooter.transform.localScale = new Vector3(1.2f, 1.2f, 1);

        shooter.gameObject.GetComponent<UISprite>().alpha = 1;

        // Runs after the new shot is loaded, so the end panel can appear over a ready shooter.
        WinOrLose();
        cannon.check();
    }

    /// <summary>
    /// Swaps the types of shooter and next and updates the cannon's pointer image to the new
    /// shooter type.
    /// </summary>
    void changeNext() {
        Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_change"), 1);
        int _temp = (int)shooter.type;
        shooter.setImg((int)next.type);
        cannon.setPointImg((int)shooter.type);
        shooter.transform.localScale = new Vector3(1.2f, 1.2f, 1);
        next.setImg(_temp);
    }

    /// <summary>
    /// Moves the boundary rect down to follow the lowest bubble; it never moves it up, and it
    /// returns false on every path.
    /// </summary>
    bool bubbleArrangeCheck() {
        if (lastBubble != null)
        {
            string[] tempSplit = lastBubble.name.Split("_"[0]);


            // endPos is the lowest bubble's row height minus 100; for example a lastBubble in row
            // 5 with radius 30 gives about 259.8 - 100 = 159.8.
            float endPos = Mathf.Sqrt(3) * GameConfig.radius * int.Parse(tempSplit[1]);
            endPos += 100 - 200;

            if (endPos < 0)
            {
                return false;
            }

            // Only a lower target moves the rect; the grid is then repositioned against the
            // rebuilt boundRect.
            if (rect.transform.localPosition.y > endPos)
            {
                rect.transform.localPosition = new Vector3(0, endPos, 0);

                endLine.transform.localPosition = rect.transform.localPosition + new Vector3(0, 5, 0);

                boundRect = new LBRect(-rect.width / 2, rect.transform.localPosition.y, rect.width, 0);

                _grid.Recalculate(boundRect);
            }
        }
        return false;
    }

    /// <summary>
    /// Fixed launch point shared by aiming, input thresholds and resetShooter.
    /// </summary>
    private Vector3 GetShooterStartPosition()
    {
        return new Vector3(0, -590, 0);
    }

    /// <summary>
    /// An empty board is a full-game win; otherwise a lastBubble at or below y = -430 is a loss,
    /// and the opponent is told either result before the local callback.
    /// </summary>
    void WinOrLose() {
        if (_grid.InvalidBubbleCount == 0)
        {
            manager.sendMessage("GAMEEND");

            winCallback(true);
            return;
        }
        if (lastBubble.transform.localPosition.y <= -430) {
            manager.sendMessage("GAMELOSE");

            loseCallback(true);
            return;
        }
    }

    /// <summary>
    /// Only the first end call of a match takes effect because setGameEnd raises _gameEnd; fullGame
    /// picks the "win2" panel, otherwise "win1".
    /// </summary>
    public void winCallback(bool fullGame = false) {
        if (_gameEnd)
        {
            return;
        }

        Singleton<GPGS>.Instance.LoadScore_Battle();

        isGamePlay = true;

        Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_win"), 0.2f);

        Singleton<AudioManager>.Instance.PlayMusic(Vars.sound.getSnd("bgm_main"), 0.5f);
        
        if (fullGame)
        {
            isFullGame = true;
            gameEndPanel.SendMessage("win2");
        }
        else {
            isFullGame = false;
            gameEndPanel.SendMessage("win1");
        }
        setGameEnd();
        Singleton<AudioManager>.Instance.StopMusic();

        

        Debug.Log("winCallback");

        gameEndPanel.animation.Play("PanelUp");
    }

    /// <summary>
    /// Same once-only guard as winCallback; always shows the "lose" panel.
    /// </summary>
    public void loseCallback(bool fullGame = false) {
        if (_gameEnd)
        {
            return;
        }

        Singleton<GPGS>.Instance.LoadScore_Battle();


        isGamePlay = true;

        Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_lose"), 0.3f);

        Singleton<AudioManager>.Instance.PlayMusic(Vars.sound.getSnd("bgm_main"), 0.5f);
        setGameEnd();
        Singleton<AudioManager>.Instance.StopMusic();

        Debug.Log("loseCallback");
        gameEndPanel.SendMessage("lose");
        gameEndPanel.animation.Play("PanelUp");
    }

    /// <summary>
    /// Stops input and physics handling in Update and FixedUpdate and hides both shooter sprites.
    /// </summary>
    void setGameEnd() {
        _isGameStart = false;
        _gameEnd = true;
        shooter.gameObject.GetComponent<UISprite>().enabled = false;
        next.gameObject.GetComponent<UISprite>().enabled = false;
    }

    /// <summary>
    /// Asks the opponent for a rematch.
    /// </summary>
    public void revenge() {
        manager.sendMessage("REMATCH");
    }

    public void requestRevenge() {
        gameEndPanel.SendMessage("reMatch");
    }

    /// <summary>
    /// Feeds startPlay a locally built data string in the same comma-separated layout, with this
    /// side's stage as the guest stage.
    /// </summary>
    void test() {
        string str = stage + "," + getCountryCode() + ",100,50,200,testId,none";
        startPlay(str);
    }

    // Update is called once per frame
    void Update()
    {
        // Escape toggles pause during play, leaves the room while searching for a match, and
        // returns to the menu otherwise.
        if(Input.GetKeyDown(KeyCode.Escape)) {
            if (_isGameStart)
            {
                if (isPause)
                {
                    resume();
                }
                else {
                    pause();
                }
            }
            else if (manager.isFindMatch)
            {
                manager.isFindMatch = false;
                leaveRoom();
            }
            else {
                gotoMenu();
            }
        }

        if (bottomUI.isOptionOpen)
        {
            return;
        }

        if (!_isGameStart)
        {
            return;
        }
        if (_gameEnd)
        {
            return;
        }
        if (isPause)
        {
            return;
        }

        // No aiming or firing while a bubble is flying or settling; on release the aim is updated
        // once more and the shot fired, and while held the aim follows the pointer.
        if (!isFire && !isCollCheck)
        {
            if (Input.GetMouseButtonUp(0)) {
                Finger f = new Finger();
                f.x = Input.mousePosition.x;
                f.y = Input.mousePosition.y;
                this.HandleTouchMoved(f);
                this.HandleTouchEnded(f);
            }
            if (Input.GetMouseButton(0))
            { //Touch Moved
                Finger f = new Finger();
                f.x = Input.mousePosition.x;
                f.y = Input.mousePosition.y;
                this.HandleTouchMoved(f);
            }
        }

    }

    /// <summary>
    /// Physics-step movement of the fired bubble, skipped before start, after the end, while paused
    /// or while options are open.
    /// </summary>
    void FixedUpdate()
    {
        if (!_isGameStart)
        {
            return;
        }
        if (_gameEnd)
        {
            return;
        }
        if (isPause)
        {
            return;
        }
        if (bottomUI.isOptionOpen)
        {
            return;
        }
        if (!isFire && !isCollCheck)
        {
        }
        else
        {
            // Movement stops as soon as parkBubble sets isCollCheck, even though isFire may still
            // be set.
            if (!isCollCheck)
            {
                shooterPosition();
            }
        }
    }
	
	/// <summary>
	/// Converts the pointer to UI coordinates centered on the screen and turns it into the shooting
	/// angle and the cannon's rotation.
	/// </summary>
	public void HandleTouchMoved(Finger f) {
        // x maps to a width of 768 * screenWid units and y to 1280 units; for example on a
        // 1920-pixel-high screen a pointer at the top gives y = (1920 - 960) * 1280 / 1920 = 640.
        float x = (f.x - Screen.width/2) * (768 * Vars.screenWid / Screen.width);
        float y = (f.y - Screen.height/2) * (1280f / Screen.height);
        Vector3 pos = GetShooterStartPosition();
		// Points less than 100 units above the launch point, below y = -490, are ignored and keep
		// the previous angle.
		if (y < pos.y + 100) {
			return;
		}
        // Angle from the launch point; a pointer at (300, -290) gives Atan2(300, 300) = 45
        // degrees.
        shootingAngle = Mathf.Atan2(y - pos.y, x - pos.x) * Mathf.Rad2Deg;
		shootingAngle = Mathf.Clamp(shootingAngle, GameConfig.shootingMinAngle, 180 - GameConfig.shootingMinAngle);
        // The cannon uses 0 for straight up, so 45 degrees becomes -45, and the result is clamped
        // to ±70.5.
        float cannonAngle = shootingAngle - 90;

        if (cannonAngle > 70.5f) cannonAngle = 70.5f;
        if (cannonAngle < -70.5f) cannonAngle = -70.5f;

        cannon.setAngle(cannonAngle);
	}
	
	/// <summary>
	/// Fires with the angle left by the last HandleTouchMoved call; a release below the same y
	/// threshold does not fire.
	/// </summary>
	public void HandleTouchEnded(Finger f) {
        float y = (f.y - Screen.height / 2) * (1280f / Screen.height);
        Vector3 pos = GetShooterStartPosition();
        if (y < pos.y + 100)
        {
			return;
		}

        Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_shoot"), 0.3f);
			startFire();

	}

    /// <summary>
    /// Pause state is cleared in exitCancel, not here; this only sends "cancel" to the exit panel.
    /// </summary>
    void resume() {
        exitPanel.SendMessage("cancel");
    }

    void exitCancel() {
        isPause = false;
    }

    /// <summary>
    /// Opens the exit panel and stops play in Update and FixedUpdate until isPause is cleared.
    /// </summary>
    public void pause() {
        exitPanel.SendMessage("init");
        isPause = true;
    }

    /// <summary>
    /// Quitting counts as a loss: the opponent is told first, then the local lose panel shows and
    /// the room is left.
    /// </summary>
    void exitGame() {
        manager.sendMessage("GAMELOSE");

        loseCallback();

        SA_Singleton<GooglePlayRTM>.instance.LeaveRoom();
        resume();
    }


    /// <summary>
    /// Leaves the room and resets the lobby view; after a finished match an interstitial ad is
    /// shown if one is ready, and the flag is cleared either way.
    /// </summary>
    public void leaveRoom() {
        SA_Singleton<GooglePlayRTM>.instance.LeaveRoom();
        reset();

        if (isGamePlay)
        {
            isGamePlay = false;
            if (Singleton<GPGS>.Instance.IsInterstitialAdReady)
            {
                SA_Singleton<AndroidAdMobController>.instance.ShowInterstitialAd();
            }
        }      
    }
    /// <summary>
    /// Leaves the room before loading the "Main" scene.
    /// </summary>
    void gotoMenu()
    {
        SA_Singleton<GooglePlayRTM>.instance.LeaveRoom();
        Application.LoadLevel("Main");
    }

    /// <summary>
    /// Reads the default Java Locale's country through Unity's Android bridge; the using blocks
    /// dispose the Java references.
    /// </summary>
    string getCountryCode()
    {
        using (AndroidJavaClass jc = new AndroidJavaClass("java.util.Locale"))
        {
            using (AndroidJavaObject jo = jc.CallStatic<AndroidJavaObject>("getDefault"))
            {
                return jo.Call<string>("getCountry");
            }
        }
    }
}
