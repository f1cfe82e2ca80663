/*
 * Runs one level of a bubble shooter on an offset-row grid. It builds the board from Levels, turns
 * touch input into a shot angle, moves the shot each FixedUpdate with wall reflection, and on
 * contact snaps it into a BubbleGrid cell. parkBubble then resolves the hit: color chains, thunder
 * rows, rainbow color sweeps, fire bursts and special bubbles. RemoveBubbles pops or drops
 * bubbles, and chain removals finish with an unlink pass that drops anything no longer connected
 * to row 0 before resetShooter reloads the cannon and WinOrLose decides the outcome. isFire,
 * isCollCheck, gameEnd and the panel flags are shared state that gate Update and FixedUpdate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GameManager : MonoBehaviour {

	#region Public Field

	public GameObject		modePanel;
	public GameObject		timeBonus;
	public GameObject 		winImg;
	public  GameObject 		bubblePanel;
	public  GameObject		bubblePrefab;
	public GameObject		effectPanle;
	public GameObject		popEffect;
	public GameObject		thunderEffect;
	public GameObject		boomEffect;
	public GameObject		bombEffect;
	public GameObject		bugPrefab;
	public GameObject		endLine;
	public GameObject		reviewPanel;

	public UISprite 		rect;
	public CannonScript		cannon;
	
	public Bubble	shooter;
	public Bubble	next;

	private bool isPause;
	/// <summary>
	/// isFire is true only while the shot is in flight. isCollCheck is set when parkBubble starts
	/// and cleared in resetShooter. Aiming and firing in Update need both to be false, and
	/// FixedUpdate moves the shot only while isFire is set and isCollCheck is not.
	/// </summary>
	public bool isFire;
	public bool isCollCheck;

	private BubbleGrid _grid;
	/// <summary>
	/// Tracks the lowest placed bubble: the highest row, and within it the highest column, as found
	/// by the last scan or park. Its name "bubble_row_col" is split on '_' elsewhere to recover
	/// that row, and its y position drives the lose test.
	/// </summary>
	private Bubble lastBubble;

	/// <summary>
	/// Its top edge follows rect's y, and every index/position conversion goes through it, so it is
	/// rebuilt and the grid recalculated whenever rect moves.
	/// </summary>
	private LBRect boundRect;
	public Material[] mat;
	
	/// <summary>
	/// Counts only plain color bubbles (type ≤ Color8) and is passed to the bubble achievement on
	/// both win and lose.
	/// </summary>
	private int totalPopBubbles;

	/// <summary>
	/// Update and FixedUpdate do nothing until init sets this flag.
	/// </summary>
	private bool isGameStart = false;
		
	#endregion

	#region Private Field
	/// <summary>
	/// Per-FixedUpdate shot velocity set in startFire. _dx changes sign on each wall bounce, and
	/// parkBubble steps back by half of it when a snapped cell is taken.
	/// </summary>
	private float _dx;
	private float _dy;
	/// <summary>
	/// Set by getShooterPosition when the shot is clamped at the ceiling. shooterPosition parks the
	/// shot on the following step.
	/// </summary>
	private bool isPark;
	/// <summary>
	/// The grid bubble last touched in checkColl. It is reset to null by each startFire and read by
	/// parkBubble to choose the outcome.
	/// </summary>
	private Bubble collisionBubble;

	/// <summary>
	/// Contact counts at 2·radius·0.8. For example, a radius of 30 stops the shot when centers are
	/// 48 apart, so a shot may overlap a bubble by a fifth of a diameter.
	/// </summary>
	private float collisionEpsilon = 0.8f;
	private enum RemoveType
	{
		ChainRemoval,
		UnlinkRemoval
	}

	/// <summary>
	/// Shots since the ceiling last dropped. It is used only when mission.limitTyep is 0.
	/// </summary>
	private int shootCount;
	/// <summary>
	/// Flood-fill visited flags, allocated rows+20 by cols in Start. ClearVisitedList resets only
	/// the first GameConfig.rows rows.
	/// </summary>
	private bool[,] _visited;
	/// <summary>
	/// Set to 1 when a TARGET bubble pops and added to the win animation's wait. getBug sets it
	/// back to 0.
	/// </summary>
	private float bugDelayTime;

	/// <summary>
	/// Shot direction in degrees from +x, so 90 is straight up. It is written by HandleTouchMoved
	/// and read by startFire.
	/// </summary>
	private float _shootingAngle = 90f;
	public int continueType; //0 end, 1 limit, 2 timedot, 3 bomb
	#endregion

	#region Public Method
	public GameObject winPanel;
	public GameObject losePanel;
	public bool gameEnd;
	public bool isWin;
	/// <summary>
	/// Ensures bombEnable spawns the bomb effect only once.
	/// </summary>
	bool makeBombEffect;
	
	/// <summary>
	/// The shooter's type before a booster replaced it, with 0 meaning no booster change is held.
	/// While it is non-zero, changeNext refuses to swap. startFire clears it.
	/// </summary>
	int shooter_ori_num;
	#endregion

	#region monobehaviour

	float angle;

	public Panel_Mission mission;
	public Panel_GameUI	gameUI;
	public Panel_Shop shop;
	public Panel_notEnough notEnoughPanel;
	public Panel_UI_Bottom option;
	public Panel_Continue continuePanel;

	public GameObject exitPanel;
	public GameObject exitPopup;

	bool isNotEnough;
	bool isShop;
	public bool isOption;
	bool isReview;

	public GameObject[] resizeObj;
	public GameObject[] reposObj;

	#region startFunc

	/// <summary>
	/// Raises three materials to render queue 5000, so mat needs at least three entries. When
	/// Vars.screenWid is 0, it loads vars, the sound source and levels itself with fixed ruby and
	/// stage values, then derives startPosY.
	/// </summary>
	void Awake()
	{
		mat[0].renderQueue = 5000;
		mat[1].renderQueue = 5000;
		mat[2].renderQueue = 5000;
		
		if(Vars.screenWid==0)
		{
			Singleton<LoadVars>.Instance.Init();
			GameObject obj = Instantiate(Resources.Load("soundSource", typeof(GameObject))) as GameObject;
			obj.name = "soundSource";
			Vars.myRuby = 100;
			Vars.clearStage = 28;
			Vars.stage = 29;
			Singleton<Levels>.Instance.Load();
			GameConfig.startPosY = Mathf.Sqrt(3) * GameConfig.radius * Levels.totalLine;
		}
	}
	
	/// <summary>
	/// The order matters. The grid component must be fetched and _visited allocated before
	/// makeLevel fills the grid. startPosY is set to √3·radius·totalLine, so each row adds
	/// √3·radius of height. For example, 10 lines at radius 30 give about 519.6.
	/// </summary>
	void Start ()
	{
		Singleton<GPGS>.Instance.viewRanking = 1;
		resize(resizeObj);
		repos(reposObj);
		
		GameConfig.startPosY = Mathf.Sqrt(3) * GameConfig.radius * Levels.totalLine;
		winImg.SetActive(false);
		exitPanel.transform.localPosition = new Vector3(-3000,0,0);
		notEnoughPanel.transform.localPosition = new Vector3(-2000,0,0);
		
		_grid = GetComponent<BubbleGrid>();
		_visited = new bool[GameConfig.rows + 20, GameConfig.cols];

		shooter.GetRandomColor();

		makeLevel();

		if(bubbleArrangeCheck())
		{
		}
		
		modePanel.SendMessage("init");
		Singleton<AudioManager>.Instance.PlayMusic(Vars.sound.getSnd("bgm_play"), 0.5f);
	}
	
	/// <summary>
	/// Starts the countdown for timed levels (limitTyep 2) and opens the gate that Update and
	/// FixedUpdate check.
	/// </summary>
	public void init()
	{
		if(mission.limitTyep == 2)
		{
			mission.startTimer();
		}
		
		isGameStart = true;
	}

	/// <summary>
	/// Places the ceiling sprite one radius above startPosY and derives boundRect from its y. It
	/// then instantiates one bubble per non-zero cell of Levels.bubbles at the position
	/// IndexToPosition gives for that index. Finally, it draws the shooter and next colors from the
	/// types actually on the board.
	/// </summary>
	private void makeLevel()
	{
		rect.height = 100;
		rect.transform.localPosition = new Vector3(0, GameConfig.startPosY + GameConfig.radius,0);
		
		endLine.transform.localPosition = rect.transform.localPosition + new Vector3(0,5,0);

		boundRect = new LBRect(-rect.width / 2, rect.transform.localPosition.y, rect.width, 0);

		for (int i = 0; i < GameConfig.rows; i++)
		{
			for (int j = 0; j < GameConfig.cols; j++)
			{
				// A value of 0 marks an empty cell. Other values are turned into a bubble type by
				// Bubble.CharToType.
				int val = Levels.bubbles[i,j];

				if(val != 0)
				{
					Bubble ball = NGUITools.AddChild(bubblePanel, bubblePrefab).GetComponent<Bubble>();
	    			ball.setImg((int)Bubble.CharToType(val));
					ball.transform.localPosition = Misc.IndexToPosition(boundRect, new Index(i,j), 0);
					_grid.Set(i, j, ball);

					ball.name = "bubble_" + i + "_" + j;
					// Because the scan is row-major, lastBubble ends as the last non-empty cell of
					// the lowest row.
					lastBubble = ball;
				}
			}
		}

		List<Bubble.Type> list = _grid.GetAllUniqueTypes();
		shooter.GetRandomColorFromList(list);
		shooter.transform.localScale = new Vector3(1.2f,1.2f,1);
		cannon.setPointImg((int)shooter.type);
		next.GetRandomColorFromList(list);
		
		mission.setMission();
	}
	#endregion

	#region gameloop
	private void startFire()
	{
		if (isFire)
		{
			return;
		}
		
		// Cleared so that parkBubble does not react to a bubble touched by an earlier shot.
		collisionBubble = null;

		// When a booster was used, the selected item index 0–3 unlocks achievements 6–9 in the
		// same order. Both item indices are reset to -1 afterward.
		if(gameUI.useItemNum >= 0)
		{
			switch(gameUI.selectItemNum){
			case 0:
				Singleton<GPGS>.Instance.unlockAchievement(6, 0);
				break;
			case 1 :
				Singleton<GPGS>.Instance.unlockAchievement(7, 0);
				break;
			case 2 :
				Singleton<GPGS>.Instance.unlockAchievement(8, 0);
				break;
			case 3 :
				Singleton<GPGS>.Instance.unlockAchievement(9, 0);
				break;
			}
		}
		if(shooter.isCatBoom)
		{
			Singleton<GPGS>.Instance.achievement_Bomb();
		}
		// Firing commits any booster, so the saved original type is dropped and changeNext works
		// again after the next reload.
		shooter_ori_num = 0;

		gameUI.selectItemNum = -1;
		gameUI.useItemNum = -1;

		// On shot-limited levels, mission.setLimit is called once per fired shot.
		if(mission.limitTyep == 1)
		{
			mission.setLimit();
		}

		if(shooter.type >= Bubble.Type.BOMB_1 && shooter.type <= Bubble.Type.BOMB_5)
		{
			gameUI.useBomb();
		}


		// The shooter is shown at 1.2 scale while aiming and returns to 1 in flight.
		shooter.transform.localScale = new Vector3(1,1,1);

		//isFire check
		isFire = true;
		isPark = false;
		// The angle is in degrees. For example, at 90 degrees the shot has _dx = 0 and _dy =
		// GameConfig.bubbleSpeed, moving straight up by that amount each FixedUpdate.
		_dx = Mathf.Cos(_shootingAngle * Mathf.Deg2Rad) * GameConfig.bubbleSpeed;
		_dy = Mathf.Sin(_shootingAngle * Mathf.Deg2Rad) * GameConfig.bubbleSpeed;
		// Items stay disabled until resetShooter re-enables them after the shot resolves.
		gameUI.itemEnabled = false;
		gameUI.saveItemCount();
	}
	#endregion
	#region shooterPosition
	/// <summary>
	/// Called each FixedUpdate while the shot flies. On contact it parks immediately. Otherwise it
	/// may park on a ceiling flag or a height test, and then advances one step.
	/// </summary>
	private void shooterPosition()
	{
		if (!checkColl(shooter.transform.localPosition, collisionEpsilon))
		{
			//boom trigger
			if(shooter.type == Bubble.Type.THUNDER)
			{
				// With no contact yet, THUNDER, FIRE and cat-boom shots also park once their y
				// passes 530.
				if(shooter.transform.localPosition.y > 530)
				{
					isFire = false;
					StartCoroutine(parkBubble());
				}
			}
			else if(shooter.type == Bubble.Type.FIRE)
			{
				if(shooter.transform.localPosition.y > 530)
				{
					isFire = false;
					StartCoroutine(parkBubble());
				}
			}
			if(shooter.isCatBoom)
			{
				if(shooter.transform.localPosition.y > 530)
				{
					isFire = false;
					StartCoroutine(parkBubble());
				}
			}
				
			if (isPark)
			{
				isPark = false;
				isFire = false;
				StartCoroutine(parkBubble());
			}
			// StartCoroutine runs parkBubble synchronously up to its first yield, so parkBubble
			// computes the cell from the position before this step's advance.
			shooter.transform.localPosition = getShooterPosition();
		}
		else
		{
			isFire = false;
			StartCoroutine(parkBubble());
		}
	}

	/// <summary>
	/// Scans rows from bottom to top and returns on the first bubble within range. A thorn zeroes
	/// the shot's score and stops it. A FIRE shot destroys any bubble except BUBBLE_THUNDER and
	/// keeps flying by returning false. A cat-boom shot does the same while CatBoomCout is above 0,
	/// spending one per bubble. Every other contact returns true to park.
	/// </summary>
	public bool checkColl(Vector3 shooterPosition, float epsilon)
	{
		for (int i = GameConfig.rows - 1; i >= 0; --i)
		{
			for (int j = 0; j < GameConfig.cols; ++j)
			{
				Bubble bubble = _grid.Get(i, j);
				if (bubble == null)
				{
					continue;
				}
				Vector3 bubblePosition = bubble.transform.localPosition;

				if (IsCloseEnough(shooterPosition, bubblePosition, epsilon))
				{
					collisionBubble = bubble.GetComponent<Bubble>();
					if(bubble.isThorn)
					{
						shooter.setScore(0);
						return true;
					}
					if(shooter.type == Bubble.Type.FIRE){
						if(bubble.type == Bubble.Type.BUBBLE_THUNDER)
						{
							return true;
						}
						else
						{
							removeBubbleAtFire(bubble.GetComponent<Bubble>());
							return false;
						}
					}
					if(shooter.isCatBoom && shooter.CatBoomCout > 0)
					{
						if(bubble.type == Bubble.Type.BUBBLE_THUNDER)
						{
							return true;
						}
						else
						{
							shooter.CatBoomCout--;
							removeBubbleAtFire(bubble.GetComponent<Bubble>());
							return false;
						}
					}
					return true;

				}
			}
		}

		return false;
	}
	
	/// <summary>
	/// Plain Euclidean distance against 2·radius·epsilon. For example, with radius 30 and epsilon
	/// 0.8, centers 40 apart count as touching and 50 apart do not.
	/// </summary>
	private bool IsCloseEnough(Vector3 pos1, Vector3 pos2, float collisionEpsilon)
	{
		float dx = pos1.x - pos2.x;
		float dy = pos1.y - pos2.y;
		float calculatedDistance = Mathf.Sqrt(dx * dx + dy * dy);

		float maxDistance = 2 * GameConfig.radius * collisionEpsilon;
		return calculatedDistance <= maxDistance;
	}
	
	/// <summary>
	/// Moves the shot one step and reflects it off the side walls. The wall test is GameConfig.LeftBound on the
	/// high-x side and GameConfig.RightBound on the low-x side, as the code compares them. On reaching the ceiling (2
	/// radii below the rect's top) the shot is clamped there and flagged to park.
	/// </summary>
	private Vector3 getShooterPosition()
	{
		float left = shooter.transform.localPosition.x + _dx;
		float top = shooter.transform.localPosition.y + _dy;
		
		// Only _dx flips here. The returned x may lie past the bound for this one step, and the
		// reversed velocity brings it back on the next.
		if (left > GameConfig.LeftBound)
		{
			_dx *= -1;
			if(Vars.snd == 1)
				Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_rebound"), 0.3f);
		}
		if (left < GameConfig.RightBound)
		{
			_dx *= -1;
			if(Vars.snd == 1)
				Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_rebound"), 0.3f);
		}
		if (top > rect.transform.localPosition.y - GameConfig.radius * 2)
		{
			top = rect.transform.localPosition.y - GameConfig.radius * 2;
			isPark = true;
		}

		return new Vector3(left, top, 0);
	}
	#region Collision
	
	/// <summary>
	/// Resolves a stopped shot in two phases. It first places or redirects the shot, then applies
	/// the shot's effect after short waits. Each path ends in OnChain, OnUnlink or a RemoveBubbles
	/// coroutine, and those end in resetShooter.
	/// </summary>
	private IEnumerator parkBubble()
	{
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_collision"), 1.0f);
		isCollCheck = true;
		// The cell is computed from the shot's current position. Several branches below recompute
		// it from collisionBubble instead.
		Index idx  = Misc.PositionToIndex(boundRect, shooter.transform.localPosition);
		// On a thorn, a throw-away bubble is created in the snapped cell, scored at 0 and
		// destroyed, and the shot is hidden. After 0.4 s an unlink pass drops anything
		// disconnected.
		if(collisionBubble != null && collisionBubble.isThorn)
		{
			Bubble thorn = NGUITools.AddChild(bubblePanel, bubblePrefab).GetComponent<Bubble>();
    			thorn.transform.localPosition = Misc.IndexToPosition(boundRect, idx, 0);
				_grid.Set(idx.row,idx.col, thorn);
				thorn.name = "bubble_" + idx.row + "_" + idx.col;
				shooter.transform.localPosition = thorn.transform.localPosition;
			shooter.GetComponent<UISprite>().alpha = 0;
			Index index = Misc.PositionToIndex(boundRect, thorn.transform.localPosition);
			
			_grid.Remove(index);
			thorn.setScore(0);
			getScore(thorn.gameObject);
			Destroy(thorn.gameObject);
			yield return new WaitForSeconds(0.4f);
			OnUnlink(index);
		}
		else
		{
			if(shooter.isCatBoom)
			{
				// A cat-boom shot only snaps when it hit a thunder bubble. Other hits were already
				// burned through in checkColl.
				if(collisionBubble != null && collisionBubble.type == Bubble.Type.BUBBLE_THUNDER)
				{
					shooter.transform.localPosition = Misc.IndexToPosition(boundRect, idx, 0);
					bling(idx);
				}
			}
			else
			{
				// A Null-type bubble takes the shot's color, unless the shot is RAIN, and becomes
				// the effective cell for the ripple.
				if(collisionBubble != null && collisionBubble.type == Bubble.Type.Null)
				{
					shooter.transform.localPosition = Misc.IndexToPosition(boundRect, idx, 0);
					if(shooter.type != Bubble.Type.RAIN)
					{
						idx  = Misc.PositionToIndex(boundRect,  collisionBubble.transform.localPosition);
						collisionBubble.setImg((int)shooter.type);
						collisionBubble.animation.Play("blingAnim");
						shooter.transform.localPosition = collisionBubble.transform.localPosition;
						shooter.GetComponent<UISprite>().alpha = 0;
						bling(idx);
						yield return new WaitForSeconds(0.3f);
					}
				}
				else if(collisionBubble != null && collisionBubble.type == Bubble.Type.BUBBLE_THUNDER)
				{
					shooter.transform.localPosition = Misc.IndexToPosition(boundRect, idx, 0);
					bling(idx);
				}
				else if(collisionBubble != null && collisionBubble.type == Bubble.Type.BUBBLE_RANDOM)
				{
					shooter.transform.localPosition = Misc.IndexToPosition(boundRect, idx, 0);
					shooter.GetComponent<UISprite>().alpha = 0;
					bling(idx);
				}
				else if(shooter.type <= Bubble.Type.Color8)
				{
					// While the snapped cell is already occupied, the shot is stepped back half a
					// move and the cell is recomputed.
					while(_grid.Get(idx) != null)
					{
						float _x = shooter.transform.localPosition.x - _dx / 2;
						float _y = shooter.transform.localPosition.y - _dy / 2;
						shooter.transform.localPosition = new Vector3(_x, _y, 0);
						idx  = Misc.PositionToIndex(boundRect, shooter.transform.localPosition);
					}
					
					Bubble bubble = NGUITools.AddChild(bubblePanel, bubblePrefab).GetComponent<Bubble>();
	    			bubble.setImg((int)shooter.type);
					bubble.park();
					bubble.transform.localPosition = Misc.IndexToPosition(boundRect, idx, 0);
					 _grid.Set(idx.row,idx.col, bubble);
					bubble.name = "bubble_" + idx.row + "_" + idx.col;
					shooter.transform.localPosition = bubble.transform.localPosition;
					shooter.GetComponent<UISprite>().alpha = 0;
				
					// The new bubble replaces lastBubble when it lies in a lower row, or in the
					// same row further right. For example, with lastBubble "bubble_7_3", a park at
					// (7,5) or (8,0) replaces it and (7,2) does not.
					string[] parse = lastBubble.name.Split('_');
				
					if(idx.row > int.Parse(parse[1]))
					{
						lastBubble = bubble;
					}
					else if(idx.row == int.Parse(parse[1]))
					{
						if(idx.col > int.Parse(parse[2]))
						{
							lastBubble = bubble;
						}
					}
					bling(idx);
				}
				else
				{
					shooter.transform.localPosition = Misc.IndexToPosition(boundRect, idx, 0);
					if(!(shooter.type == Bubble.Type.FIRE || shooter.isCatBoom))
					{
						bling(idx);
					}
				}
				yield return new WaitForSeconds(0.2f);
			}
			// The rainbow clears every bubble, at y below 600, whose type matches the one it hit.
			// Its chain pass then ends in an unlink pass.
			if (shooter.type == Bubble.Type.RAIN) //rainbow
			{
				Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_rainbow"));
				List<Index> chains = OnRainBow(idx);
				yield return new WaitForSeconds(0.5f);
				shooter.transform.localPosition = getShooterPosition();
				shooter.GetComponent<UISprite>().alpha = 0;
				StartCoroutine(RemoveBubbles(chains, RemoveType.ChainRemoval, idx));
			}
			else if (shooter.type == Bubble.Type.THUNDER) //thunder
			{
				Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_thunder"));
				List<Index> chains = OnThunder(idx);
				GameObject effect = NGUITools.AddChild(effectPanle, thunderEffect);
				effect.transform.localPosition = new Vector3(0,shooter.transform.localPosition.y,0);
				Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_thunder"));
				yield return new WaitForSeconds(1);
				
				shooter.transform.localPosition = getShooterPosition();
				shooter.GetComponent<UISprite>().alpha = 0;
				StartCoroutine(RemoveBubbles(chains, RemoveType.ChainRemoval, idx));
			}
			else
			{
				
				// FIRE and cat-boom shots that touched something other than a thunder bubble show
				// a burst, then run only an unlink pass. yield break keeps the branches below from
				// also running.
				if(shooter.type == Bubble.Type.FIRE || shooter.isCatBoom)
				{
					if(collisionBubble != null && collisionBubble.type != Bubble.Type.BUBBLE_THUNDER)
					{
						Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_fire"));
						shooter.GetComponent<UISprite>().alpha = 0;
						GameObject effect = NGUITools.AddChild(effectPanle, boomEffect);
						effect.SendMessage("setScoreTxt", 0, SendMessageOptions.DontRequireReceiver);
						effect.transform.localPosition = new Vector3(shooter.transform.localPosition.x,shooter.transform.localPosition.y,0);
							
						shooter.transform.localPosition = getShooterPosition();
						yield return new WaitForSeconds(0.5f);
							OnUnlink(idx);
							yield break;
					}
				}
				// Hitting a thunder bubble triggers a thunder on that bubble's row, even for a
				// plain shot.
				if(collisionBubble != null && collisionBubble.type == Bubble.Type.BUBBLE_THUNDER)
				{
					idx  = Misc.PositionToIndex(boundRect,  collisionBubble.transform.localPosition);
					List<Index> chains = OnThunder(idx);
					GameObject effect = NGUITools.AddChild(effectPanle, thunderEffect);
					effect.transform.localPosition = new Vector3(0,collisionBubble.transform.localPosition.y,0);
					shooter.GetComponent<UISprite>().alpha = 0;
					Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_thunder"));
					yield return new WaitForSeconds(1);
					
					shooter.transform.localPosition = getShooterPosition();
					StartCoroutine(RemoveBubbles(chains, RemoveType.ChainRemoval, idx));
				}
				else if(collisionBubble != null && collisionBubble.type == Bubble.Type.BUBBLE_RANDOM)
				{
					idx  = Misc.PositionToIndex(boundRect,  collisionBubble.transform.localPosition);
					shooter.GetComponent<UISprite>().alpha = 0;
					shooter.transform.localPosition = getShooterPosition();
					List<Bubble.Type> list = _grid.GetAllUniqueTypes();
					shooter.GetRandomColorFromList(list);
					collisionBubble.setRandom((int)shooter.type);
					yield return new WaitForSeconds(1);
					OnChain(idx);
				}
				else if(shooter.isCatBoom || shooter.type == Bubble.Type.FIRE)
				{
						Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_fire"));
						shooter.GetComponent<UISprite>().alpha = 0;
						GameObject effect = NGUITools.AddChild(effectPanle, boomEffect);
						effect.SendMessage("setScoreTxt", 0, SendMessageOptions.DontRequireReceiver);
						effect.transform.localPosition = new Vector3(shooter.transform.localPosition.x,shooter.transform.localPosition.y,0);
						
						shooter.transform.localPosition = getShooterPosition();
						yield return new WaitForSeconds(0.5f);
					OnUnlink(idx);
				} 
				else
				{
					// Default path: a plain color shot chains from the cell it parked in.
					OnChain(idx);
				}
			}
		}
	}

	public void setBomb(int num)
	{
		next.setImg(num);
	}

	/// <summary>
	/// Runs once per shot after removals finish. It tightens the ceiling to the lowest bubble,
	/// ticks bomb, slime and thorn state, and drops the ceiling on quota. It then reloads shooter
	/// and next from the colors still present and evaluates win or lose.
	/// </summary>
	void resetShooter()
	{
		if(bubbleArrangeCheck())
		{
		}
		checkBubbleBombCount();
		shootCount++;

		// On levels with no shot or time limit, every limitCount shots the ceiling moves down one
		// row height, √3·radius. For example, at radius 30 that is about 52. The grid is then
		// re-laid from the new boundRect.
		if(mission.limitTyep == 0 && mission.limitCount == shootCount)
		{
			shootCount = 0;
			rect.transform.localPosition -= new Vector3(0,Mathf.Sqrt(3) * GameConfig.radius,0);
		
			endLine.transform.localPosition = rect.transform.localPosition + new Vector3(0,5,0);
			boundRect = new LBRect(-rect.width / 2, rect.transform.localPosition.y, rect.width, 0);
			_grid.Recalculate(boundRect);
		}

		isCollCheck = false;

		List<Bubble.Type> list = _grid.GetAllUniqueTypes();
		// next becomes the shooter only if its color still exists on the board, or it is a
		// cat-boom. Otherwise the shooter draws a fresh color from the remaining types, and next
		// is always redrawn.
		if(_grid.checkMatch(next.type) || next.isCatBoom)
		{
			shooter.setImg((int)next.type);
			cannon.setPointImg((int)shooter.type);
		}
		else
		{
			shooter.GetRandomColorFromList(list);
		}
		
		next.GetRandomColorFromList(list);
		shooter.transform.localPosition = GetShooterStartPosition();

		shooter.transform.localScale = new Vector3(1.2f,1.2f,1);
		shooter.GetComponent<UISprite>().alpha = 1;

		gameUI.shoot();
		WinOrLose();

		gameUI.itemEnabled = true;
		cannon.check();
	}

	/// <summary>
	/// Swaps the shooter and next types. It is blocked while a booster has replaced the shooter, so
	/// the saved original type cannot be lost.
	/// </summary>
	void changeNext()
	{
		if(shooter_ori_num != 0)
		{
			return;
		}
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_change"), 1f);
		int temp = (int)shooter.type;
		shooter.setImg((int)next.type);
		cannon.setPointImg((int)shooter.type);
		shooter.transform.localScale = new Vector3(1.2f,1.2f,1);
		next.setImg(temp);
	}

	/// <summary>
	/// Derives a target ceiling y from lastBubble's row as √3·radius·row + 100. For example, row 4
	/// at radius 30 gives about 307.8. The ceiling is moved only when it is currently higher, so it
	/// can drop but never rise here. The method returns false on every path.
	/// </summary>
	bool bubbleArrangeCheck()
	{
		if(lastBubble != null)
		{
			string[] parse = lastBubble.name.Split('_');
			float startY = Mathf.Sqrt(3) * GameConfig.radius * int.Parse(parse[1]) + 100;

			if(startY < 0)
			{
				return false;
			}

			if(rect.transform.localPosition.y > startY)
			{
				rect.transform.localPosition = new Vector3(0,startY,0);

				endLine.transform.localPosition = rect.transform.localPosition + new Vector3(0,5,0);
				boundRect = new LBRect(-rect.width / 2, rect.transform.localPosition.y, rect.width, 0);
				_grid.Recalculate(boundRect);
			}
		}
		return false;
	}
	#endregion
	#region boomCount

	/// <summary>
	/// For bubbles below y 600, it advances bomb counters and slime fill each shot. Thorns that
	/// have sunk below y -250 are removed from the grid.
	/// </summary>
	void checkBubbleBombCount()
	{
		for (int i = GameConfig.rows - 1; i >= 0; --i)
		{
			for (int j = 0; j < GameConfig.cols; ++j)
			{
				Bubble bubble = _grid.Get(i, j);
				if (bubble == null)
				{
					continue;
				}
				if(bubble.transform.localPosition.y < 600)
				{
					if(bubble.isBomb)
					{
						bubble.setBombCount();
					}
					if(bubble.isSlime)
					{
						bubble.setFillTime();
					}
					if(bubble.isThorn)
					{
						if(bubble.transform.localPosition.y < -250)
						{
							_grid.Remove(new Index(i,j));
							bubble.removeThorn();
						}
					}
				}
			}
		}
	}

	#endregion
	//remove chain
	void OnChain(Index index)
	{
		// Three or more connected same-color bubbles are popped. Otherwise the shot just stays and
		// the next shot is loaded.
		List<Index> list = GetChain(index);
		if (list.Count >= 3)
		{
			StartCoroutine(RemoveBubbles(list, RemoveType.ChainRemoval, index));
		}
		else
		{
			resetShooter();
		}
	}

	/// <summary>
	/// Collects every bubble, at y below 600, whose type equals collisionBubble's type, and plays
	/// its bling animation. Nothing matches when collisionBubble is null.
	/// </summary>
	List<Index> OnRainBow(Index index)
	{
		List<Index> chains = new List<Index>();

		for (int i = GameConfig.rows - 1; i >= 0; --i)
		{
			for (int j = 0; j < GameConfig.cols; ++j)
			{
				Bubble bubble = _grid.Get(i, j);
				if (bubble == null)
				{
					continue;
				}
				if(bubble.transform.localPosition.y < 600)
				{
					if(collisionBubble != null && collisionBubble.type == bubble.type)
					{
						_grid.Set(new Index(i,j), bubble);
						chains.Add(new Index(i,j));
						bubble.animation.Play("blingAnim");
					}
				}
			}
		}
		return chains;
	}

	/// <summary>
	/// Returns every non-thorn bubble in the given row, in column order.
	/// </summary>
	List<Index> OnThunder(Index index)
	{
		List<Index> chains = new List<Index>();

		for (int i = GameConfig.rows - 1; i >= 0; --i)
		{
			for (int j = 0; j < GameConfig.cols; ++j)
			{
				Bubble bubble = _grid.Get(i, j);
				if (bubble == null)
				{
					continue;
				}
				if(!bubble.isThorn)
				{
					if(index.row == i)
					{
						_grid.Set(new Index(i,j), bubble);
						chains.Add(new Index(i,j));
					}
				}
			}
		}
		return chains;
	}
	#region ChainRemoval
	/// <summary>
	/// Must run before each flood fill, because GetChain and GetUnlinked share _visited.
	/// </summary>
	private void ClearVisitedList()
	{
		for (int i = 0; i < GameConfig.rows; ++i)
		{
			for (int j = 0; j < GameConfig.cols; ++j)
			{
				_visited[i, j] = false;
			}
		}
	}

	/// <summary>
	/// Breadth-first fill from the start cell over neighbors of the shooter's type, marking each
	/// cell as Linked. The start cell is always included whatever its type, so a lone shot returns
	/// a list of 1.
	/// </summary>
	private List<Index> GetChain(Index startIndex)
	{
		Bubble bubble = shooter;
		Bubble.Type type = bubble.type;

		List<Index> visitedList = new List<Index>();
		ClearVisitedList();
		List<Index> openList = new List<Index>();

		openList.Add(startIndex);
		_visited[startIndex.row, startIndex.col] = true;

		while (openList.Count != 0)
		{
			Index index = openList[0];
			openList.RemoveAt(0);
			_grid.Get(index.row, index.col).setRemoveType(Bubble.RemoveType.Linked);
			visitedList.Add(index);
			Index[] neighbours = Misc.GetNeighbours(index);
			foreach (Index next in neighbours)
			{
				if (InNewChain(next, type))
				{
					openList.Add(next);
					_visited[next.row, next.col] = true;
				}
			}
		}
		return visitedList;
	}

	/// <summary>
	/// Bounds check for the playable rows only, not the extra rows allocated in _visited.
	/// </summary>
	private bool IsIndexValid(Index index)
	{
		return index.row >= 0 && index.row < GameConfig.rows && index.col >= 0 && index.col < GameConfig.cols;
	}

	/// <summary>
	/// A neighbor joins the chain only if it is in bounds, unvisited, occupied and of the same
	/// type. The Null type never chains.
	/// </summary>
	private bool InNewChain(Index next, Bubble.Type type)
	{
		if (IsIndexValid(next) && !_visited[next.row, next.col] && _grid.Get(next) != null)
		{
			Bubble bubble = _grid.Get(next);
			if (type != Bubble.Type.Null && bubble.type == type)
			{
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Collects disconnected bubbles and drops them. That removal pass calls resetShooter when it
	/// ends.
	/// </summary>
	private void OnUnlink(Index index)
	{
		List<Index> list = GetUnlinked();
		StartCoroutine(RemoveBubbles(list, RemoveType.UnlinkRemoval, index));
	}

	/// <summary>
	/// Flood-fills from every non-thorn bubble in row 0 through non-thorn neighbors. Any non-thorn
	/// bubble left unreached is marked Unlinked and returned. Thorns are never returned and never
	/// conduct the fill. lastBubble is reset to the last reached bubble in row-major order, or null
	/// when none remain.
	/// </summary>
	private List<Index> GetUnlinked()
	{
		List<Index> visited = new List<Index>();

		ClearVisitedList();

		for (int j = 0; j < GameConfig.cols; ++j)
		{
			if (_grid.Get(0, j) != null && !_grid.Get(0,j).isThorn)
			{
				visited.Add(new Index(0, j));
				_visited[0, j] = true;
			}
		}

		while (visited.Count != 0)
		{
			Index index = visited[0];
			visited.RemoveAt(0);
			Index[] neighbours = Misc.GetNeighbours(index);
			foreach (Index next in neighbours)
			{
				if (IsIndexValid(next) && !_visited[next.row, next.col] && _grid.Get(next) != null && !_grid.Get(next).isThorn)
				{
					visited.Add(next);
					_visited[next.row, next.col] = true;
				}
			}
		}
		List<Index> unlinked = new List<Index>();
		lastBubble = null;
		for (int i = 0; i < GameConfig.rows; ++i)
		{
			for (int j = 0; j < GameConfig.cols; ++j)
			{
				if (_grid.Get(i, j) != null && !_visited[i, j])
				{
					if(!_grid.Get(i,j).isThorn)
					{
						_grid.Get(i,j).setRemoveType(Bubble.RemoveType.Unlinked);
						unlinked.Add(new Index(i, j));
					}
				}
				else if (_grid.Get(i,j) != null)
				{
					lastBubble = _grid.Get(i,j);
				}
			}
		}
		return unlinked;
	}
	#endregion
	/// <summary>
	/// Chain mode (type 0) pops bubbles one every 0.05 s. An ice bubble only loses its ice and
	/// stays in the grid. Unlink mode drops bubbles with a falling effect: the first at 15°, the
	/// last at 165°, the rest at random angles. Entries already empty or renamed to contain "fall"
	/// are skipped. A chain pass always continues into an unlink pass, and an unlink pass into
	/// resetShooter.
	/// </summary>
	private IEnumerator RemoveBubbles(List<Index> bubbles, RemoveType type, Index index)
	{
		// Chain
		for (int i = 0; i < bubbles.Count; i++)
		{
			Bubble bubble = _grid.Get(bubbles[i]);

			if (bubble == null || bubble.name.Contains("fall"))
			{
				yield return new WaitForSeconds(0.05f);
				continue;
			}

			// Chain
			if (type == 0)
			{
				if(bubble.isIce)
				{
					Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_ice"));
					bubble.removeIce();
				}
				else
				{
					Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_chain"), 0.3f);
					getScore(bubble.gameObject);
					// Renaming marks the bubble as handled, so a later pass over the same index
					// skips it.
					bubble.name = "ball_fall";
					bubble.GetComponent<Bubble>().removeDelay();
					Destroy(bubble.gameObject);
					
					_grid.Remove(bubbles[i]);
				}
				yield return new WaitForSeconds(0.05f);
			}
			else
			{
				Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_unchain"));
				getScore(bubble.gameObject);
				bubble.name = "ball_fall";
				
				FallEffect fall = bubble.gameObject.AddComponent<FallEffect>();
				fall.gravity = 3;
				if(i==0)
				{
					fall.initialAngle = 15;
				}
				else if(i == bubbles.Count - 1)
				{
					fall.initialAngle = 165;
				}
				else
				{
					fall.initialAngle = Random.Range(15f, 175f);
				}
				fall.initialVelocity = Random.Range(10f, 20f)/100f;
				if(!bubble.name.Contains("ball_fall"))
				{
					Rigidbody rig = bubble.gameObject.AddComponent<Rigidbody>();
					rig.useGravity = false;
				}
				
				_grid.Remove(bubbles[i]);
			}
		}
		
		if (type == 0)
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
	/// Scores and clears a bubble that a FIRE or cat-boom shot passes through. The grid cell comes
	/// from the bubble's own position.
	/// </summary>
	private void removeBubbleAtFire(Bubble bubble)
	{
		getScore(bubble.gameObject);
		
		Index idx  = Misc.PositionToIndex(boundRect, bubble.transform.localPosition);
		_grid.Remove(idx);
		bubble.name = "ball_fall";
		bubble.GetComponent<Bubble>().removeDelay();
	}
	
	/// <summary>
	/// Adds the bubble's score and shows a pop label. A skull counts toward the skull tally. A
	/// TARGET spawns a bug effect, switches to image 10, counts a bug and delays the win animation
	/// by 1 s.
	/// </summary>
	private void getScore(GameObject obj)
	{
		if(obj.GetComponent<Bubble>().type <= Bubble.Type.Color8)
		{
			totalPopBubbles++;
		}
		
		mission.addScore(obj.GetComponent<Bubble>().score);
		if(obj.GetComponent<Bubble>().type == Bubble.Type.Skull)
		{
			mission.addSkull();
		}
		else if(obj.GetComponent<Bubble>().type == Bubble.Type.TARGET)
		{
			bugDelayTime = 1;
			GameObject effect = NGUITools.AddChild(effectPanle, bugPrefab);
			effect.transform.localPosition = obj.transform.localPosition;
			obj.GetComponent<Bubble>().setImg(10);
			mission.addBugCount();
			
		}
				
		GameObject pop = NGUITools.AddChild(effectPanle, popEffect);
		pop.SendMessage("setScoreTxt", obj.GetComponent<Bubble>().score, SendMessageOptions.DontRequireReceiver);
		pop.transform.localPosition = obj.transform.localPosition;
		pop.transform.localScale = new Vector3(1.3f, 1.3f, 1);
		
		if(mission.missionTyep == 1)
		{
			mission.checkMissionCount(_grid.InvalidBubbleCount);
		}
	}
	
	void getBug()
	{
		bugDelayTime = 0;
		mission.addBug();
	}
	
	/// <summary>
	/// Recovers the bubble's grid index from its "bubble_row_col" name, then asks the grid for a
	/// slime target and converts it if one is found.
	/// </summary>
	public void makeSlime(Bubble bubble)
	{
		string[] parse = bubble.name.Split('_');
		Index idx = new Index(int.Parse(parse[1]),int.Parse(parse[2]));
		Bubble other = _grid.getSlimeBubble(idx);
		if(other != null)
		{
			other.makeSlime();
		}
	}
	
	/// <summary>
	/// The checks run in a fixed order: cleared board wins first, then the bug mission, then an
	/// exhausted shot or time limit (which offers a continue), and finally lastBubble reaching y
	/// -405, which loses outright with continueType 0.
	/// </summary>
	void WinOrLose()
	{
		if(mission.missionTyep == 1)
		{
			mission.checkMissionCount(_grid.InvalidBubbleCount);
		}
		
		if (_grid.InvalidBubbleCount == 0)
		{
			winCallback();
			return;
		}
		
		if(mission.missionTyep == 2 && mission.bugCount == Levels.ladybugCount)
		{
			winCallback();
			return;
		}

		
		//time over or limit 0
		if(mission.limitTyep != 0 && mission.limitCount == 0)
		{
			if(mission.limitTyep == 1)
				continueType = 1;
			if(mission.limitTyep == 2)
				continueType = 2;
				
			loseCallback();
			return;
		}
		//lose
		if(lastBubble.transform.localPosition.y <= -405)
		{
			continueType = 0;
			loseCallback();
			return;
		}
		
	}

	/// <summary>
	/// Ignored once the game has ended. Otherwise it stops the timer and music, hides the cannon
	/// balls, plays the win sequence and banks the skulls earned to PlayerPrefs.
	/// </summary>
	public void winCallback()
	{
		if(gameEnd)
		{
			return;
		}
		if(mission.limitTyep == 2)
		{
			mission.stopTimer();
		}
		
		Singleton<AudioManager>.Instance.StopMusic();
		
		setGameEnd(true);
		StartCoroutine(winAnimation());
		Vars.mySkull+=mission.getSkullCount;
		PlayerPrefs.SetInt("mySkull", Vars.mySkull);
		
		
		Singleton<GPGS>.Instance.achievement_Bubble(totalPopBubbles);
	}
	
	/// <summary>
	/// Drops the remaining rows one per 0.1 s, from lastBubble's row up to row 0, scoring each
	/// bubble. It then raises the end line and waits, adding bugDelayTime. Leftover shots or time
	/// become a bonus before the result panel.
	/// </summary>
	IEnumerator winAnimation()
	{
		if(lastBubble != null)
		{
			string[] parse = lastBubble.name.Split('_');
			int startNum = int.Parse(parse[1]);
			for (int i = startNum; i >= 0; --i)
			{
				yield return new WaitForSeconds(0.1f);
	
				for (int j = 0; j < GameConfig.cols; ++j)
				{
					Bubble other = _grid.Get(i, j);
					if(other != null)
					{
						getScore(other.gameObject);
						FallEffect fall = other.gameObject.AddComponent<FallEffect>();
						fall.gravity = 3;
						fall.initialAngle = Random.Range(15f, 175f);
						fall.initialVelocity = Random.Range(20f, 50f)/100f;
						if(other.gameObject.GetComponent<Rigidbody>())
						{
							other.gameObject.GetComponent<Rigidbody>().useGravity = false;
						}
						else
						{
							Rigidbody rig = other.gameObject.AddComponent<Rigidbody>();
							rig.useGravity = false;
						}
					}
				}
			}
			
			TweenPosition tp = endLine.AddComponent<TweenPosition>();
			tp.from = endLine.transform.localPosition;
			tp.to = endLine.transform.localPosition + new Vector3(0, 1000, 0);
			tp.duration = 0.5f;
			tp.enabled = true;
			
			cannon.gameObject.SetActive(false);
			
			yield return new WaitForSeconds(1.5f + bugDelayTime);
			Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_win"), 0.5f);
			winImg.SetActive(true);
			winImg.animation.Play("WinAnim");
			yield return new WaitForSeconds(2);
			if(mission.limitTyep > 0)
			{
				if(mission.limitCount>0)
				{
					StartCoroutine(targetEndCheck());
				}
				else
				{
					panelDown();
				}
			}
			else
			{
				panelDown();
			}
		}
		else
		{
			TweenPosition tp = endLine.AddComponent<TweenPosition>();
			tp.from = endLine.transform.localPosition;
			tp.to = endLine.transform.localPosition + new Vector3(0, 1000, 0);
			tp.duration = 0.5f;
			tp.enabled = true;
			
			cannon.gameObject.SetActive(false);
			
			yield return new WaitForSeconds(0.5f);
			Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_win"), 1f);
			winImg.SetActive(true);
			winImg.animation.Play("WinAnim");
			yield return new WaitForSeconds(2);
			if(mission.limitTyep > 0)
			{
				if(mission.limitCount>0)
				{
					StartCoroutine(targetEndCheck());
				}
				else
				{
					panelDown();
				}
			}
			else
			{
				panelDown();
			}
		}
	}
	/// <summary>
	/// For shot limits, each remaining shot becomes a 1000-point bubble launched from the cannon,
	/// 0.1 s apart, with setLimit called once per shot. For time limits, each remaining unit adds a
	/// time bonus 0.05 s apart, then mission.timeBonusMotion runs.
	/// </summary>
	IEnumerator targetEndCheck()
	{
		yield return new WaitForSeconds(0.5f);
		if(mission.limitTyep == 1)
		{
			TweenPosition tp = endLine.AddComponent<TweenPosition>();
			tp.from = endLine.transform.localPosition;
			tp.to = endLine.transform.localPosition + new Vector3(0, 1000, 0);
			tp.duration = 0.5f;
			tp.enabled = true;
			
			int num = mission.limitCount;
			for(int i=0;i<num;i++)
			{
				Bubble bubble = NGUITools.AddChild(effectPanle, bubblePrefab).GetComponent<Bubble>();
				bubble.GetRandomColor();
	    			bubble.transform.localPosition = GetShooterStartPosition();
	    			
					bubble.name = "ball_fall";
				bubble.setScore(1000);
				
				mission.setLimit();
				
				LastBubbleEffect fall = bubble.gameObject.AddComponent<LastBubbleEffect>();
				fall.gravity = 3;
				fall.initialAngle = Random.Range(0f, 180f);
				fall.initialVelocity = Random.Range(20f, 50f)/70f;
				if(bubble.gameObject.GetComponent<Rigidbody>())
				{
					bubble.gameObject.GetComponent<Rigidbody>().useGravity = false;
				}
				else
				{
					Rigidbody rig = bubble.gameObject.AddComponent<Rigidbody>();
					rig.useGravity = false;
				}
				Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_star_1"), 0.2f);
				yield return new WaitForSeconds(0.1f);
			}
			yield return new WaitForSeconds(2.5f);
			panelDown();
		}
		else
		{
			timeBonus.animation.Play("TimeBonusAni_In");
			yield return new WaitForSeconds(0.5f);
			timeBonus.SendMessage("startAni");
			mission.timeBonusScoreTxt.enabled = true;
			int num = mission.limitCount;
			for(int i=0;i<num;i++)
			{
				mission.addTimeBonus();
				mission.setLimit();
				
				Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_star_1"), 0.2f);
				yield return new WaitForSeconds(0.05f);
				
				
			}
			timeBonus.SendMessage("stopAni");
			timeBonus.animation.Play("TimeBonusAni_Out");
			yield return new WaitForSeconds(0.5f);
			mission.timeBonusMotion();
		}
	}
	
	/// <summary>
	/// Freezes play by setting gameEnd and stops the timer. It spawns the bomb effect once and
	/// records continueType 3.
	/// </summary>
	public void bombEnable(Vector3 pos)
	{
		if(mission.limitTyep == 2)
		{
			mission.stopTimer();
		}
		
		gameEnd = true;
		
		if(makeBombEffect)
			return;
		
		continueType = 3;
		makeBombEffect = true;
		
		GameObject effect = NGUITools.AddChild(effectPanle, bombEffect);
		effect.name = "bombEffect";
		effect.transform.localPosition = pos;
		
	}
	
	/// <summary>
	/// Clears gameEnd first, because loseCallback returns early while it is set.
	/// </summary>
	public void gameEnd_boomMotionEnd()
	{
		gameEnd = false;
		loseCallback();
	}
	/// <summary>
	/// A pending continueType opens the continue panel. A plain lose (0) greys the board and then
	/// lowers the panel.
	/// </summary>
	public void loseCallback()
	{
		if(gameEnd)
		{
			return;
		}
		
		setGameEnd(false);
		
		Singleton<AudioManager>.Instance.StopMusic();
		
		if(continueType != 0)
		{
			continuePanel.setContinue(continueType);
		}
		else
		{
			StartCoroutine(loseAnimation());
		}
		Debug.Log("loseCallback");
		Singleton<GPGS>.Instance.achievement_Bubble(totalPopBubbles);
	}
	
	/// <summary>
	/// Greys rows from lastBubble's row upward, 0.05 s per row, stopping at most 20 rows above it.
	/// For example, row 25 greys rows 25 down to 5.
	/// </summary>
	IEnumerator loseAnimation()
	{
			string[] parse = lastBubble.name.Split('_');
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_lose"), 0.5f);
					int startNum = int.Parse(parse[1]);
					int endNum = 0;
					if(startNum > 20)
					{
						endNum = startNum - 20;
					}
					for (int i = int.Parse(parse[1]); i >= endNum; --i)
					{
						yield return new WaitForSeconds(0.05f);
	
						for (int j = 0; j < GameConfig.cols; ++j)
						{
							Bubble other = _grid.Get(i, j);
							if(other != null)
							{
								other.GetComponent<UISprite>().color = new Color(0.3f,0.3f,0.3f);
							}
						}
					}
		
					yield return new WaitForSeconds(0.3f);
					panelDown();
	
	}
	
	/// <summary>
	/// Sets gameEnd, which stops FixedUpdate, records the result and hides both cannon bubbles.
	/// </summary>
	void setGameEnd(bool win)
	{
		gameEnd = true;
		isWin = win;
		shooter.gameObject.GetComponent<UISprite>().enabled = false;
		next.gameObject.GetComponent<UISprite>().enabled = false;
	}
	
	/// <summary>
	/// Applies the purchased continue: 5 extra shots, 10 extra time units with the timer restarted,
	/// or extra bomb count. It then restores the music and bubbles and clears gameEnd and
	/// continueType.
	/// </summary>
	public void continueGame()
	{
		if(continueType == 1)
		{
			mission.limitCount += 5;
		}
		if(continueType == 2)
		{
			mission.limitCount += 10;
			mission.startTimer();
		}
		if(continueType == 3)
		{
			_grid.addBombCount();
			if(mission.limitTyep == 2)
			{
				mission.startTimer();
			}
		}
		Singleton<AudioManager>.Instance.PlayMusic(Vars.sound.getSnd("bgm_play"), 0.5f);
		shooter.gameObject.GetComponent<UISprite>().enabled = true;
		next.gameObject.GetComponent<UISprite>().enabled = true;
		gameUI.gameLimit.text = mission.limitCount.ToString();
		gameEnd = false;
		continueType = 0;
	}
	#endregion
	
	#region Booster

	/// <summary>
	/// Item indices 0–3 map to guide, rainbow, fireball and thunder.
	/// </summary>
	public void useItem(int itemNum)
	{
		if(itemNum == 0)
		{
			guide();
		}
		if(itemNum == 1)
		{
			rainbow();
		}
		if(itemNum == 2)
		{
			fireball();
		}
		if(itemNum == 3)
		{
			thunder();
		}
	}

	/// <summary>
	/// Each booster saves the shooter's type only the first time, so switching between items still
	/// restores the original color.
	/// </summary>
	void guide()
	{
		if(shooter_ori_num == 0)
		{
			shooter_ori_num = (int)shooter.type;
		}
		cannon.useGuide();
	}

	void rainbow()
	{
		if(shooter_ori_num == 0)
		{
			shooter_ori_num = (int)shooter.type;
		}
		// Image 21 is the rainbow shot image. fireball uses 22 and thunder 23.
		shooter.setImg(21);
		shooter.transform.localScale = new Vector3(1.2f,1.2f,1);
	}

	void fireball()
	{
		if(shooter_ori_num == 0)
		{
			shooter_ori_num = (int)shooter.type;
		}
		shooter.setImg(22);
		shooter.transform.localScale = new Vector3(1.2f,1.2f,1);
	}

	void thunder()
	{
		if(shooter_ori_num == 0)
		{
			shooter_ori_num = (int)shooter.type;
		}
		shooter.setImg(23);
		shooter.transform.localScale = new Vector3(1.2f,1.2f,1);
	}

	#endregion


	#endregion
	

	/// <summary>
	/// Escape closes the topmost layer in the priority order below. Any open layer then blocks
	/// input. While idle, holding the mouse or touch aims the cannon and releasing it fires.
	/// </summary>
	void Update()
	{
		if(!isGameStart)
			return;
			
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			if(isReview)
			{
				reviewPanel.SendMessage("close");
			}
			else if(gameEnd)
			{
				exitLevel();
			}
			else if(isOption)
			{
				hideOption();
			}
			else if(isShop)
			{
				shopPanelDown();
			}
			else if(shop.isBuyComplete)
			{
				shop.hideComplete();
			}
			else if(shop.isBuyFailed)
			{
				shop.hideFailed();
			}
			else if(isNotEnough)
			{
				notEnoughPanel.closeWithOutBtn();
				if(mission.limitTyep == 2)
				{
					mission.startTimer();
				}
			}
			else if(gameUI.isBuyItem)
			{
				gameUI.itemBuyPanel.close();
			}
			else if(gameUI.selectItemNum >= 0)
			{
				if(gameUI.selectItemNum == 0)
				{
					cannon.useGuideCancel();
				}
				else
				{
					// Cancelling a non-guide item puts back the saved original shooter type.
					shooterReset();
					shooter.transform.localScale = new Vector3(1.2f,1.2f,1);
				}
				gameUI.itemUseCancel();
			}
			else if(! isPause)
			{
				gamePause();
			}
			else
			{
				gameResume();
			}
		}
		
		
		if(gameUI.isBuyItem)
		{
			return;
		}
		
		if(isNotEnough)
		{
			return;
		}
		
		if(isShop)
		{
			return;
		}
		
		if(isPause)
		{
			return;
		}
		
		if(isOption)
		{
			return;
		}
		
		if(!isFire && !isCollCheck)
		{

			if (Input.GetMouseButtonUp(0))
			{
				Finger f = new Finger();
				f.x = Input.mousePosition.x;
				f.y = Input.mousePosition.y;
				// The release point is applied to the aim first, so the shot leaves along the
				// final touch position.
				HandleTouchMoved(f);
				HandleTouchEnded(f);
			}

			if (Input.GetMouseButton(0))
			{
				Finger f = new Finger();
				f.x = Input.mousePosition.x;
				f.y = Input.mousePosition.y;
				HandleTouchMoved(f);
			}
		}
		
	}

	/// <summary>
	/// Restores the type saved in shooter_ori_num.
	/// </summary>
	public void shooterReset()
	{
			shooter.setImg(shooter_ori_num);
			shooter.transform.localScale = new Vector3(1.2f,1.2f,1);
	}
	
	#region FixedUpdate
	/// <summary>
	/// Only advances the shot. Every overlay, pause or ended state suspends it.
	/// </summary>
	void FixedUpdate()
	{
		if(!isGameStart)
			return;
			
		if(gameEnd)
		{
			return;
		}
	
		if(gameUI.isBuyItem)
			return;
		
		if(isNotEnough)
		{
			return;
		}
		
		if(isShop)
		{
			return;
		}
		
		if(isPause)
		{
			return;
		}
		
		if(isOption)
		{
			return;
		}
		
		
		if(!isFire && !isCollCheck)
		{

		}
		else
		{
			if (isCollCheck)
			{
			
			}
			else {
				shooterPosition();
			}
		}
	}
	#endregion

	#region TouchEvent

	/// <summary>
	/// Maps the touch into centered units where the full width is 768·screenWid and the full height
	/// is 1280. For example, on a 1080-wide screen with screenWid 1, x 810 gives 270·768/1080 =
	/// 192. Touches less than 100 above the cannon are ignored. The angle is clamped between
	/// shootingMinAngle and 180 minus it, and the cannon sprite is turned by the angle minus 90,
	/// capped at ±70.5.
	/// </summary>
	public void HandleTouchMoved(Finger f)
	{
		float _w = (f.x - Screen.width/2)*(768*Vars.screenWid/Screen.width);
		float _h = (f.y - Screen.height/2)*(1280f/Screen.height);

		Vector3 pos = GetShooterStartPosition();
		if (_h >= pos.y + 100)
		{
			_shootingAngle = Mathf.Atan2(_h - pos.y, _w - pos.x) * Mathf.Rad2Deg;
			_shootingAngle = Mathf.Clamp(_shootingAngle, 0 + GameConfig.shootingMinAngle, 180 - GameConfig.shootingMinAngle);
			float cannonAngle = _shootingAngle - 90;
			if(cannonAngle > 70.5f)
			{
				cannonAngle = 70.5f;
			}
			if(cannonAngle < -70.5f)
			{
				cannonAngle = -70.5f;
			}
			cannon.setAngle(cannonAngle);
		}
	}
		
	public void HandleTouchEnded(Finger f)
	{
		float _h = (f.y - Screen.height/2)*(1280f/Screen.height);
		Vector3 pos = GetShooterStartPosition();
		// HandleTouchEnded repeats this threshold so that a release in the dead zone does not
		// fire. While continueType is non-zero a continue is pending, and once the game has ended,
		// firing stays blocked.
		if (_h >= pos.y + 100){
			if(continueType == 0 && !gameEnd)
			{
				Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_shoot"), 0.3f);
				startFire();
			}
		}
	}
	#endregion
	
	/// <summary>
	/// Fixed cannon origin, used for aiming, reloads and bonus bubbles.
	/// </summary>
	Vector3 GetShooterStartPosition()
	{
		return new Vector3(0, -505, 0);
	}

	/// <summary>
	/// Plays a ripple on the six neighbors with direction codes 1–6: the upper pair 1 and 2, right
	/// 3, the lower pair 4 and 5, and left 6. Odd rows take their upper and lower neighbors at col
	/// and col+1, and even rows at col-1 and col.
	/// </summary>
	void bling(Index idx)
	{
		Bubble bubble = _grid.Get(idx.row,idx.col);
		if(idx.row > 0) //up
		{
			
			if(idx.row % 2 == 1)
			{
				bubble = _grid.Get(idx.row-1,idx.col);
				if(bubble != null)
				{
					bubble.bling(1);
				}
				if(idx.col < 10)
				{
					bubble = _grid.Get(idx.row-1,idx.col+1);
					if(bubble != null)
					{
						bubble.bling(2);
					}
				}
			}
			else
			{
				if(idx.col >0)
				{
					bubble = _grid.Get(idx.row-1,idx.col-1);
					if(bubble != null)
					{
						bubble.bling(1);
					}
				}
				bubble = _grid.Get(idx.row-1,idx.col);
				if(bubble != null)
				{
					bubble.bling(2);
				}
			}
		}
		if(idx.col < 10)
		{
			bubble = _grid.Get(idx.row,idx.col + 1);
			if(bubble != null)
			{
				bubble.bling(3);
			}
		}
		if(idx.row % 2 == 1)
		{
			bubble = _grid.Get(idx.row+1,idx.col);
			if(bubble != null)
			{
				bubble.bling(4);
			}
			
			bubble = _grid.Get(idx.row+1,idx.col + 1);
			if(bubble != null)
			{
				bubble.bling(5);
			}
		}
		else
		{
			if(idx.col >0)
			{
				bubble = _grid.Get(idx.row+1,idx.col - 1);
				if(bubble != null)
				{
					bubble.bling(4);
				}
			}
			bubble = _grid.Get(idx.row+1,idx.col);
			if(bubble != null)
			{
				bubble.bling(5);
			}
		}
		if(idx.col >0)
		{
			bubble = _grid.Get(idx.row,idx.col - 1);
			if(bubble != null)
			{
				bubble.bling(6);
			}
		}
	}
	
	/// <summary>
	/// Pauses the timer and blocks input until closeNotEnough is called.
	/// </summary>
	public void notEnoughRuby()
	{
		if(mission.limitTyep == 2)
		{
			mission.stopTimer();
		}
		isNotEnough = true;
		notEnoughPanel.init("ruby");
	}
	public void closeNotEnough()
	{
		isNotEnough = false;
	}

	#region ui move
	/// <summary>
	/// Stops the timer and lowers the game UI. With gameEnd cleared, panelDown opens the shop.
	/// </summary>
	public void buyRuby()
	{
		if(mission.limitTyep == 2)
		{
			mission.stopTimer();
		}
		gameEnd = false;
		panelDown();
	}
	
	/// <summary>
	/// Raising the panel with a continue pending re-enters loseCallback to show the continue offer.
	/// Otherwise it resumes a timed level's countdown.
	/// </summary>
	public void panelUp()
	{
		gameUI.animation.Play("PanelUp");
		if(continueType > 0)
		{
			gameEnd = false;
			loseCallback();
		}
		else if(mission.limitTyep == 2)
		{
			mission.startTimer();
		}
	}
	
	/// <summary>
	/// Once the game has ended, it only lowers the UI. Otherwise it also sets isShop and opens the
	/// shop menu.
	/// </summary>
	public void panelDown()
	{
		if(gameEnd)
		{
			gameUI.animation.Play("PanelDown");
		}
		else
		{
			isShop = true;
			gameUI.animation.Play("PanelDown");
			shop.changeMenu(1);
		}
	}
	
	public void shopPanelUp()
	{
		shop.animation.Play("PanelUp");
	}
	
	public void shopPanelDown()
	{
		isShop = false;
		shop.animation.Play("PanelDown");
	}
	
	void closeShop()
	{
		isShop = false;
	}

	/// <summary>
	/// Raises the win or lose panel according to isWin from setGameEnd.
	/// </summary>
	public void gameEndPanelUp()
	{
		if(isWin)
		{
			winPanel.animation.Play("PanelUp");
			winPanel.SendMessage("setStage");
		}
		else
		{
			losePanel.animation.Play("PanelUp");
		}
	}
	#endregion
	

	public void openOption()
	{
		if(mission.limitTyep == 2)
		{
			mission.stopTimer();
		}
		
		isOption = true;
	}
	
	public void hideOption()
	{
		Debug.Log("hideOption");
		isOption = false;
		option.optionOut();
	}
	
	/// <summary>
	/// The timer resumes only if the game is not also paused.
	/// </summary>
	public void optionClose()
	{
		isOption = false;
		if(!isPause && mission.limitTyep == 2)
		{
			mission.startTimer();
		}
	}
	
	public void gamePause()
	{
		if(mission.limitTyep == 2)
		{
			mission.stopTimer();
		}
		
		isPause = true;
		exitPanel.transform.localPosition = new Vector3(0,0,0);
		exitPopup.animation.Play("Exit_In");
	}

	/// <summary>
	/// The pause state is cleared by hidePopup after 0.3 s, giving the exit animation time to play.
	/// </summary>
	void gameResume()
	{
		exitPopup.animation.Play("Exit_Out");
		Invoke("hidePopup", 0.3f);
	}
	
	void hidePopup()
	{
		if(mission.limitTyep == 2)
		{
			mission.startTimer();
		}
		isPause = false;
		exitPanel.transform.localPosition = new Vector3(-3000,0,0);
	}
	
	/// <summary>
	/// After at least 3 plays, once 11 or more stages are cleared, it shows an interstitial when
	/// one is ready, or otherwise banks skulls and loads Main directly. Below that, stages above 10
	/// that are multiples of 5 may ask for a review.
	/// </summary>
	public void exitLevel()
	{
		exitPanel.transform.localPosition = new Vector3(-5000,0,0);
		
		
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"), 0.3f);
		if(Vars.playCount >= 3 && Vars.clearStage>=11)
		{
			if(!Singleton<GPGS>.Instance.IsInterstitialAdReady)
			{
				Vars.mySkull+=mission.getSkullCount;
				PlayerPrefs.SetInt("mySkull", Vars.mySkull);
				Application.LoadLevel("Main");
			}
			else
			{
				StartCoroutine(goMain());
			}
		}
		else
		{
			if(Vars.stage > 10 && Vars.stage%5 == 0)
			{
				openReview();
			}
			else
			{
				Application.LoadLevel("Main");
			}
		}
	}
	
	/// <summary>
	/// Skips the review prompt when the "review" preference is 1.
	/// </summary>
	void openReview()
	{
		int review = PlayerPrefs.GetInt("review");
		if(review == 1)
		{
			Application.LoadLevel("Main");
		}
		else
		{
			isReview = true;
			reviewPanel.SendMessage("init");
		}
	}
	
	/// <summary>
	/// Resets the play counter and shows the ad, then loads Main after 0.4 s.
	/// </summary>
	IEnumerator goMain()
	{
		Vars.playCount = 0;
		SA_Singleton<AndroidAdMobController>.instance.ShowInterstitialAd();
		yield return new WaitForSeconds(0.4f);
		Singleton<GPGS>.Instance.LoadScore_Battle();
		Application.LoadLevel("Main");
	}
	
	/// <summary>
	/// Scales each object's x by screenWid and sets z to 0. repos does the same for positions.
	/// </summary>
	public void resize(GameObject[] obj)
	{
		for(int i=0;i<obj.Length;i++)
		{
			obj[i].transform.localScale = new Vector3(obj[i].transform.localScale.x * Vars.screenWid,
														obj[i].transform.localScale.y, 0);
		}
	}
	
	public void repos(GameObject[] obj)
	{
		for(int i=0;i<obj.Length;i++)
		{
			obj[i].transform.localPosition = new Vector3(obj[i].transform.localPosition.x * Vars.screenWid,
														obj[i].transform.localPosition.y, 0);
		}
	}
}
