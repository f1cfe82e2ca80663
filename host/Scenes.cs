// The host's scene builders: Unity's part. Each scene the code names gets the objects its scripts bind
// and look up, with blank placeholder art, the animation clips (and end events) the code plays and the
// buttons whose messages reach them.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host {
// The position an "In" clip ends at and an "Out" clip leaves for, as the panels' animation curves move them.
public class Slide : MonoBehaviour {
	/// <summary>
	/// Each "In" clip built by Slides ends by calling this. It puts the object back at its parent's
	/// origin, where Program's InView and OnScreen let its buttons be clicked and its widgets be
	/// listed.
	/// </summary>
	void slideIn () { transform.localPosition = new Vector3(0, 0, 0); }
	/// <summary>
	/// An x of 10000 lies far past the 400 × screen-width bound that InView uses. So once an "Out"
	/// clip ends, the panel's buttons drop out of "click" and its drag area drops out of "touch".
	/// Its widgets also leave plain "show", though "show all" still lists them because it checks
	/// only activeInHierarchy.
	/// </summary>
	void slideOut () { transform.localPosition = new Vector3(10000, 0, 0); }
}

/// <summary>
/// Register must run before any registered scene builder runs. The builders, MakeBubble and Board
/// all read the prefab fields that MakePrefabs fills.
/// </summary>
public static class Scenes {
	/// <summary>
	/// The scene Program loads at start; it is registered to StartScene.
	/// </summary>
	public const string First = "Start";

	// NGUI's press and release on a scene's drag area (the map), while the area is on screen.
	public static readonly List<(GameObject target, GameObject area, string press, string release)> PressTargets = new List<(GameObject, GameObject, string, string)>();

	/// <summary>
	/// Made once by MakePrefabs and handed to every scene that needs them. They stay null until
	/// Register has run.
	/// </summary>
	static GameObject bubble, pop, fx, bomb, bug, star, stageBtn, btnsBg, friendIcon, friendPanel, quest, reward;

	/// <summary>
	/// MakePrefabs runs here, before Program loads the first scene, so the builders find the prefab
	/// fields already filled.
	/// </summary>
	public static void Register () {
		Application.RegisterScene(First, StartScene);
		Application.RegisterScene("Title", Title);
		Application.RegisterScene("Main", MainMenu);
		Application.RegisterScene("GamePlay", GamePlay);
		Application.RegisterScene("Battle", Battle);
		MakePrefabs();
	}

	// ---- helpers ----
	static GameObject Obj (GameObject p, string name, float x = 0, float y = 0) {
		// A parent of null makes the object a scene root. The position is local to the parent, and
		// z is always 0.
		GameObject go = new GameObject(name);
		if (p != null) go.transform.parent = p.transform;
		go.transform.localPosition = new Vector3(x, y, 0);
		return go;
	}
	/// <summary>
	/// The new object sits at p's origin. It returns the component rather than the object, so
	/// callers can fill its fields at once.
	/// </summary>
	static T Comp<T> (GameObject p, string name) where T : Component { return Obj(p, name).AddComponent<T>(); }
	static UILabel Label (GameObject p, string name) { return Comp<UILabel>(p, name); }
	static UISprite Sprite (GameObject p, string name, string sprite = "") {
		UISprite s = Comp<UISprite>(p, name);
		s.spriteName = sprite;
		return s;
	}
	/// <summary>
	/// Names are suffixed from 0, so Labels(p, "price_", 6) makes price_0 to price_5. Sprites and
	/// Objs name their objects the same way.
	/// </summary>
	static UILabel[] Labels (GameObject p, string name, int n) { return Enumerable.Range(0, n).Select(i => Label(p, name + i)).ToArray(); }
	static UISprite[] Sprites (GameObject p, string name, int n) { return Enumerable.Range(0, n).Select(i => Sprite(p, name + i)).ToArray(); }
	static GameObject[] Objs (GameObject p, string name, int n) { return Enumerable.Range(0, n).Select(i => Obj(p, name + i)).ToArray(); }
	/// <summary>
	/// Returns a new empty array on each read. Scripts get a resize or repos list that is not null
	/// but holds nothing to move, and no two scripts share one array.
	/// </summary>
	static GameObject[] None { get { return new GameObject[0]; } }

	// Clips as "Name" or "Name>event": each lasts 0.3 s and sends its events at its end.
	static GameObject Clips (GameObject go, params string[] clips) {
		// Reuses an Animation already on the object, so further calls add clips to that same
		// component.
		Animation a = go.GetComponent<Animation>() ?? go.AddComponent<Animation>();
		foreach (string c in clips) {
			// For example, "PanelDown>slideOut>downMotionEnd" gives the clip PanelDown with the
			// events slideOut and downMotionEnd. A string with no '>' gives a clip with no events.
			string[] s = c.Split('>');
			a.AddClip(s[0], 0.3f, s.Skip(1).ToArray());
		}
		return go;
	}
	// A button as the scene holds it: its UIButtonMessage sends fn to target (with the button's GameObject, as NGUI does).
	static GameObject Send (GameObject button, GameObject target, string fn) {
		// Program's Click matches on functionName and on the target's name. When target is left
		// null, it matches the button's own name instead. So these two fields decide what "click
		// OBJECT FUNCTION" reaches.
		UIButtonMessage m = button.AddComponent<UIButtonMessage>();
		m.target = target;
		m.functionName = fn;
		return button;
	}
	/// <summary>
	/// Returns the button, so callers can hang a label under it, as with playTxt, retryTxt and
	/// nextTxt.
	/// </summary>
	static GameObject Btn (GameObject p, string name, GameObject target, string fn) { return Send(Clips(Obj(p, name), "BtnAnim"), target, fn); }
	/// <summary>
	/// Each dialog's buttons sit under its popup, so sliding the popup out takes all of them out of
	/// view together.
	/// </summary>
	static GameObject Popup (GameObject p) { return Slides(Obj(p, "popup"), "Exit_In", "Exit_Out"); }
	static GameObject Slides (GameObject go, string inClip, string outClip, params string[] outEvents) {
		// Slide supplies the slideIn and slideOut methods that the clip events name.
		go.AddComponent<Slide>();
		// For example, Slides(go, "PanelUp", "PanelDown", "downMotionEnd") adds "PanelUp>slideIn"
		// and "PanelDown>slideOut>downMotionEnd". slideOut is always listed first among the Out
		// clip's events, ahead of any outEvents.
		return Clips(go, inClip + ">slideIn", string.Join(">", new[] { outClip, "slideOut" }.Concat(outEvents)));
	}

	// A menu panel: the script, its inner "Panel" and the slide clips whose end calls downMotionEnd.
	static T Panel<T> (string name) where T : Component {
		// A root object at the origin with no parent.
		GameObject go = Obj(null, name);
		// The panel's contents go under this child; Inner and ScrollGrid find it by the name
		// "Panel".
		Obj(go, "Panel");
		Slides(go, "PanelUp", "PanelDown", "downMotionEnd");
		// The component is added after its child and clips exist. It is returned so the scene
		// builder can set manager and the other fields.
		return go.AddComponent<T>();
	}
	/// <summary>
	/// Only objects built by Panel&lt;T&gt; have a "Panel" child; on any other object this lookup
	/// finds nothing.
	/// </summary>
	static GameObject Inner (Component c) { return c.transform.FindChild("Panel").gameObject; }
	// A list panel's clipped scroll area, and the grid in it that lays the rows out cellHeight apart.
	static GameObject ScrollGrid (Component panel, float cellHeight, out GameObject scroll) {
		// Written through the out parameter, so callers pass the panel's own field, as in out
		// co.scroll.
		scroll = Obj(Inner(panel), "scroll");
		// When Program's Tappable walks up from a row's button, it stops at this UIPanel and
		// judges only this object's x. Rows placed far down the grid therefore still count as
		// clickable.
		scroll.AddComponent<UIPanel>();
		GameObject grid = Obj(scroll, "grid");
		// Rows are 160 apart in the collection list and 140 apart in the reward list.
		grid.AddComponent<UIGrid>().cellHeight = cellHeight;
		return grid;
	}

	static string Chars (int from, int to) {
		System.Text.StringBuilder sb = new System.Text.StringBuilder();
		// Adds every code point from `from` to `to` inclusive; for example, Chars(0x41, 0x43)
		// gives "ABC". StartScene passes the results as each Font's second argument.
		for (int c = from; c <= to; c++) sb.Append((char)c);
		return sb.ToString();
	}

	// ---- prefabs ----
	// A bubble (the prefab, the shooter and the next one): its sprite, fill and countdown, and the effect prefabs it adds.
	static void MakeBubble (GameObject r) {
		// The Bubble component and its img sprite share the root object. The fill sprite and the
		// countdown label start disabled.
		Bubble b = r.AddComponent<Bubble>();
		b.img = r.AddComponent<UISprite>();
		b.fill = Sprite(r, "fill");
		b.fill.enabled = false;
		b.bombTxt = Label(r, "bombTxt");
		b.bombTxt.enabled = false;
		// parts must already hold the four effect prefabs in the order MakePrefabs lists them.
		// MakeBubble runs for the bubble prefab after parts is set, and for the shooter and the
		// next bubble when Board builds a scene.
		b.iceEffect = parts[0]; b.iceBreak = parts[1]; b.thunderEff = parts[2]; b.slimeAni = parts[3];
		Clips(r, "blingAnim", "blingAnim2", "BombTimeAnim");
	}
	/// <summary>
	/// Filled first in MakePrefabs, in this order: ice effect, ice break, thunder, slime.
	/// </summary>
	static GameObject[] parts;

	static GameObject Effect (string name) {
		// popEffect and boomEffect share this shape: a texture, a clearEffect with an empty
		// texture list, and a "score" label.
		return Prefab.Make(name, r => {
			r.AddComponent<UITexture>();
			clearEffect c = r.AddComponent<clearEffect>();
			c.tex = new List<Texture2D>();
			c.txt = Label(r, "score");
		});
	}

	static void MakePrefabs () {
		// Built before anything else, because the bubble prefab's MakeBubble reads these entries
		// by index.
		parts = new GameObject[] {
			Prefab.Make("iceEffect", r => r.AddComponent<UISprite>().spriteName = "ice"),
			Prefab.Make("iceBreak", r => r.AddComponent<UISprite>().spriteName = "ice_break"),
			Prefab.Make("thunderEffect", r => { r.AddComponent<UITexture>(); r.AddComponent<Eff_ThunderBall>(); }),
			Prefab.Make("slimeAni", r => { r.AddComponent<UISprite>(); r.AddComponent<SlimeAni>(); }),
		};
		bubble = Prefab.Make("bubble", r => MakeBubble(r));
		pop = Effect("popEffect");
		fx = Effect("boomEffect");
		// This effect's BombEffetc gets a list of eight blank 1×1 textures.
		bomb = Prefab.Make("bombEffect", r => {
			r.AddComponent<UITexture>();
			r.AddComponent<BombEffetc>().tex = Enumerable.Range(0, 8).Select(i => new Texture2D(1, 1)).ToList();
		});
		// The TweenScale grows from (0, 0, 1) over 0.2 s. It is added disabled, so it stays still
		// until something enables it.
		bug = Prefab.Make("ladybug", r => {
			r.AddComponent<UISprite>().spriteName = "bug_2";
			TweenScale t = r.AddComponent<TweenScale>();
			t.from = new Vector3(0, 0, 1);
			t.duration = 0.2f;
			t.enabled = false;
			r.AddComponent<ladyBugAni>();
		});
		// An empty prefab; GamePlay hands it to Panel_Mission as startEffect.
		star = Prefab.Make("starEffect", r => { });
		// MenuManager receives this prefab as stageBtnPrefab.
		stageBtn = Prefab.Make("stageBtn", r => {
			StageBtn s = r.AddComponent<StageBtn>();
			s.bg = Sprite(r, "bg", "board_1");
			s.starImg = Sprite(r, "star");
			s.lockImg = Sprite(r, "lock", "lock");
			s.stageTxt = Label(r, "stageTxt");
			Clips(r, "BtnAnim");
		});
		btnsBg = Prefab.Make("btnsBg_middle", r => r.AddComponent<UISprite>().spriteName = "map_bg");
		// Its UIButtonMessage has no target, so Click matches the button by its own name and
		// delivers viewFriendList to it.
		friendIcon = Prefab.Make("friendIcon", r => {
			r.AddComponent<UISprite>().spriteName = "friend_frame";
			FriendIcon f = r.AddComponent<FriendIcon>();
			f.Img = Comp<UITexture>(r, "Img");
			f.bg = Sprite(r, "countBg", "count_bg");
			f.countTxt = Label(r, "countTxt");
			f.nameTxt = Label(r, "nameTxt");
			r.AddComponent<UIButtonMessage>().functionName = "viewFriendList";
		});
		// Built after friendIcon because it holds that prefab. Its closeBtn, at (330, 150), sends
		// close to the panel root.
		friendPanel = Prefab.Make("Panel_Friend", r => {
			FriendBigList f = r.AddComponent<FriendBigList>();
			f.scroll = Comp<UIPanel>(r, "scroll").gameObject;
			f.friendPrefab = friendIcon;
			f.txtBg = Obj(r, "txtBg");
			f.closeBtn = Send(Obj(r, "closeBtn", 330, 150), r, "close");
			f.bg = Comp<UITexture>(r, "bg");
			f.bg.width = 734;
			f.stageTxt = Label(r, "stageTxt");
		});
		quest = Prefab.Make("quest", r => {
			QuestList q = r.AddComponent<QuestList>();
			q.questTxt = Label(r, "questTxt");
			q.stageTxt_1 = Label(r, "stageTxt_1"); q.stageTxt_2 = Label(r, "stageTxt_2"); q.stageTxt_3 = Label(r, "stageTxt_3");
			// The stage images are the stage buttons: goStage reads the slot from "img_N".
			q.img_1 = Sprite(r, "img_1"); q.img_2 = Sprite(r, "img_2"); q.img_3 = Sprite(r, "img_3");
			// Each of the three stage images sends goStage to the quest root.
			foreach (UISprite s in new[] { q.img_1, q.img_2, q.img_3 }) Send(s.gameObject, r, "goStage");
			q.rewardImg = Sprite(r, "rewardImg");
			Send(q.rewardImg.gameObject, r, "getReward");
			q.rewardCount = Sprite(r, "rewardCount");
			q.questObj = Obj(r, "questObj");
			foreach (UISprite s in new[] { q.img_1, q.img_2, q.img_3, q.rewardImg }) Clips(s.gameObject, "BtnAnim");
		});
		// getBtn's message has no target, so Click matches it by the name getBtn.
		reward = Prefab.Make("reward", r => {
			r.AddComponent<UIDragScrollView>();
			Obj(r, "getBtn").AddComponent<UIButtonMessage>().functionName = "getItem";
			Sprite(r, "img"); Label(r, "count"); Label(r, "title"); Label(r, "script");
		});
		// These three are registered by name with Resources. The other prefabs are held in fields
		// and assigned directly by the scene builders.
		Resources.RegisterPrefab("Panel_Invite", Prefab.Make("Panel_Invite", r => {
			r.AddComponent<Panel_Invite>();
			GameObject popup = Sprite(r, "popup", "window_invite").gameObject;
			Btn(popup, "okBtn", r, "okClick");
			Btn(popup, "noBtn", r, "noClick");
		}));
		Resources.RegisterPrefab("BattleRankList", Prefab.Make("BattleRankList", r => {
			BattleRankList b = r.AddComponent<BattleRankList>();
			b.highRankBg = Comp<UITexture>(r, "highRankBg");
			b.icon = Comp<UITexture>(r, "icon");
			b.highRankImg = Sprite(r, "highRankImg");
			b.rankGrade = Sprite(r, "rankGrade");
			b.flag = Sprite(r, "flag");
			b.rankTxt = Label(r, "rankTxt");
			b.nameTxt = Label(r, "nameTxt");
			b.pointTxt = Label(r, "pointTxt");
		}));
		Resources.RegisterPrefab("soundSource", Prefab.Make("soundSource", r => r.AddComponent<SoundSource>()));
	}

	// ---- shared pieces ----
	static Panel_Exit ExitPanel (GameObject parent) {
		// A scene root. Its parent is set to the scene's manager object: TitleManager, MenuManager
		// or BattleManager.
		Panel_Exit p = Comp<Panel_Exit>(null, "Panel_Exit");
		p.parent = parent;
		p.popup = Popup(p.gameObject);
		// blackBg is the panel's only resize object, and exitTxt its only label.
		p.resize = new[] { Sprite(p.gameObject, "blackBg").gameObject };
		p.labels = new[] { Label(p.popup, "exitTxt") };
		// Both buttons target the Panel_Exit object itself, as in "click Panel_Exit exit" or
		// "click Panel_Exit cancel".
		Btn(p.popup, "exitBtn", p.gameObject, "exit");
		Btn(p.popup, "cancelBtn", p.gameObject, "cancel");
		return p;
	}

	static Panel_notEnough NotEnough () {
		Panel_notEnough n = Comp<Panel_notEnough>(null, "Panel_notEnough");
		n.popup = Popup(n.gameObject);
		n.img = Sprite(n.popup, "img");
		n.title = Label(n.popup, "title");
		n.discript = Label(n.popup, "discript");
		n.btnTxt = Label(n.popup, "btnTxt");
		n.labels = new[] { n.title, n.discript, n.btnTxt };
		// Empty arrays rather than null, so the panel has nothing to resize or move.
		n.resize = None; n.repos = None;
		Btn(n.popup, "buyBtn", n.gameObject, "close");
		Btn(n.popup, "cancelBtn", n.gameObject, "cancel");
		return n;
	}

	static Panel_Shop Shop () {
		// The main menu and the level both build the shop this way. Each caller then sets manager
		// or gameManager itself.
		Panel_Shop s = Panel<Panel_Shop>("Panel_Shop");
		GameObject go = s.gameObject;
		Obj(go, "frame");
		s.rubyPanel = Obj(go, "rubyPanel"); s.heartPanel = Obj(go, "heartPanel");
		s.itemPanel = Obj(go, "itemPanel"); s.skullPanel = Obj(go, "skullPanel");
		// At y -5000, beyond OnScreen's 660 bound, the loading panel is left out of "show" and
		// "click" until something moves it.
		s.loadingPanel = Obj(go, "loading", 0, -5000); s.loadingPanel.AddComponent<Panel_Loading>();
		s.completePanel = Obj(go, "completePanel");
		s.completePopup = Popup(s.completePanel);
		s.failedPanel = Obj(go, "failedPanel");
		s.failedPopup = Popup(s.failedPanel);
		// The four tabs, btn_1 to btn_4, all send btnClick and differ only by name. So "click"
		// needs the button name, for example "click Panel_Shop btnClick btn_2".
		s.btns = Enumerable.Range(1, 4).Select(i => Sprite(go, "btn_" + i)).ToArray();
		foreach (UISprite b in s.btns) Send(b.gameObject, go, "btnClick");
		Btn(go, "closeBtn", go, "close");
		// Makes 18 buttons: buy_1 to buy_6 in each of three panels. The names repeat across
		// panels, so the function tells them apart; "click Panel_Shop buyItem buy_3" reaches the
		// item panel's third button.
		foreach (var (panel, fn) in new[] { (s.rubyPanel, "buyRuby"), (s.itemPanel, "buyItem"), (s.skullPanel, "buySkull") })
			for (int i = 1; i <= 6; i++) Btn(panel, "buy_" + i, go, fn);
		Btn(s.completePopup, "okBtn", go, "hideComplete");
		Btn(s.failedPopup, "okBtn", go, "hideFailed");
		// Named tabIcon_0 to tabIcon_6.
		s.btnIcons = Sprites(go, "tabIcon_", 7);
		s.resize = None; s.repos = None;
		s.labels = new[] { Label(s.heartPanel, "refill"), Label(s.heartPanel, "max"), Label(s.completePopup, "complete"),
			Label(s.completePopup, "ok"), Label(s.failedPopup, "failed"), Label(s.failedPopup, "ok") };
		// Both lists are named price_0 to price_5. "show" tells them apart by the parent in its
		// path, such as rubyPanel/price_0 against itemPanel/price_0.
		s.goldTxt = Labels(s.rubyPanel, "price_", 6);
		s.itemTxt = Labels(s.itemPanel, "price_", 6);
		s.fillHeartBtn = Btn(s.heartPanel, "fillHeartBtn", go, "fillHeart");
		s.maxHeartBtn = Btn(s.heartPanel, "maxHeartBtn", go, "buyMaxHeart");
		s.heartCount = Label(s.heartPanel, "heartCount");
		s.fillHeartTime = Label(s.heartPanel, "fillHeartTime");
		s.heartBar = Sprite(s.heartPanel, "heartBar");
		return s;
	}

	static Panel_UI_Bottom Bottom () {
		// The menu, the level and the battle all build this panel. Each sets its own
		// back-reference afterwards.
		Panel_UI_Bottom b = Comp<Panel_UI_Bottom>(null, "Panel_UI_Bottom");
		GameObject go = b.gameObject;
		b.blackBG = Obj(go, "blackBG");
		// The options start at x 10000, out of view. The slideIn event at the end of option_In
		// brings their buttons on screen.
		b.optionPanel = Slides(Obj(go, "option", 10000), "option_In", "option_Out");
		// btn_5 is not made here; MainMenu adds it. In GamePlay and Battle the options hold only
		// btn_1 to btn_4 and btn_6.
		foreach (int i in new[] { 1, 2, 3, 4, 6 }) Btn(b.optionPanel, "btn_" + i, go, "menuClick");
		b.bgmBtn = Sprite(b.optionPanel, "bgmOff").gameObject;
		b.sndBtn = Sprite(b.optionPanel, "sndOff").gameObject;
		b.cloudBtn = Obj(b.optionPanel, "cloud");
		b.testLabel = Label(b.optionPanel, "test");
		b.resize = None;
		// optionBtn sends openOption and is the panel's only repos entry.
		b.repos = new[] { Btn(go, "optionBtn", go, "openOption") };
		return b;
	}

	static Panel_UI TopUI () {
		// Holds labels and no buttons. MainMenu turns three of the repos objects into buttons.
		Panel_UI u = Comp<Panel_UI>(null, "Panel_UI");
		GameObject go = u.gameObject;
		u.heartCount = Label(go, "heartCount");
		u.heartTime = Label(go, "heartTime");
		u.skullCount = Label(go, "skullCount");
		u.rubyCount = Label(go, "rubyCount");
		u.resize = new[] { Obj(go, "bar") };
		// The order matters: MainMenu reads index 0 as ruby, 3 as heartPlus and 4 as skullPlus.
		u.repos = new[] { Obj(go, "ruby"), Obj(go, "skull"), Obj(go, "heart"), Obj(go, "heartPlus"), Obj(go, "skullPlus") };
		return u;
	}

	// The board of a level or a battle: bubble panel with shooter and next, effects, ceiling, end line, cannon.
	static GameObject Board (BubbleGrid grid, float shooterY, out Bubble shooter, out Bubble next, out UISprite rect, out CannonScript cannon) {
		GameObject board = Obj(null, "board");
		GameObject bubbles = Obj(board, "bubblePanel");
		Obj(board, "effectPanel");
		rect = Sprite(board, "rect");
		// As wide as one row of GameConfig.cols bubbles, each 2 × radius across.
		rect.width = (int)(GameConfig.cols * GameConfig.radius * 2);
		Obj(board, "endLine");
		// shooterY is -505 in GamePlay and -590 in Battle.
		GameObject s = Obj(bubbles, "shooter", 0, shooterY);
		MakeBubble(s);
		shooter = s.GetComponent<Bubble>();
		// Sits 120 to the left and 55 below the shooter. Clicking it sends changeNext to the
		// grid's object, which is also the manager's object.
		GameObject n = Obj(bubbles, "next", -120, shooterY - 55);
		MakeBubble(n);
		next = n.GetComponent<Bubble>();
		Send(n, grid.gameObject, "changeNext");
		cannon = Comp<CannonScript>(board, "cannon");
		cannon.transform.localPosition = new Vector3(0, shooterY, 0);
		// Twelve sprites, named point_0 to point_11.
		cannon.points = Sprites(cannon.gameObject, "point_", 12);
		cannon._grid = grid;
		return board;
	}
	/// <summary>
	/// Finds a child by name; the builders use it only for the children that Board creates.
	/// </summary>
	static GameObject Child (GameObject p, string name) { return p.transform.FindChild(name).gameObject; }

	// ---- scenes ----
	public static void StartScene () {
		// Every builder starts by clearing this list, so "touch" never presses a drag area left
		// over from the previous scene.
		PressTargets.Clear();
		FontManager f = Comp<FontManager>(null, "FontManager");
		f.font_kr = new Font("font_kr", Chars(0xAC00, 0xD7A3));
		f.font_jp = new Font("font_jp", Chars(0x3040, 0x30FF) + Chars(0x4E00, 0x9FFF));
		f.font_en = new Font("font_en", Chars(0x20, 0x7E));
		// Program's "agree" command finds this object by the name AgreedObject.
		Comp<AgreedVelrovo>(null, "AgreedObject");
	}

	public static void Title () {
		PressTargets.Clear();
		TitleManager t = Comp<TitleManager>(null, "TitleManager");
		// "click TitleManager gotoMain" reaches the start button.
		t.startBtn = Sprite(t.gameObject, "startBtn", "but_23_1");
		Send(t.startBtn.gameObject, t.gameObject, "gotoMain");
		t.loading = Sprite(t.gameObject, "loading");
		t.resize = new[] { Obj(t.gameObject, "bg"), Obj(t.gameObject, "bgTop"), Obj(t.gameObject, "bgMid"), Obj(t.gameObject, "bgBottom") };
		t.repos = None;
		t.all = Comp<UITexture>(t.gameObject, "all");
		// The exit panel's parent is the TitleManager object.
		ExitPanel(t.gameObject);
	}

	public static void MainMenu () {
		PressTargets.Clear();
		MenuManager m = Comp<MenuManager>(null, "MenuManager");
		Panel_Map map = Panel<Panel_Map>("Panel_Map");
		map.manager = m; map.resize = None; map.repos = None;
		m.mapPanel = map.gameObject;
		GameObject scroll = Obj(map.gameObject, "scroll");
		// Stage buttons later placed under stageBtns count as in view by this scroll object's x
		// alone.
		scroll.AddComponent<UIPanel>();
		scroll.AddComponent<SpringPanel>().enabled = false;
		m.scroll = scroll;
		m.btnsBg = Obj(scroll, "btnsBg");
		m.btnsBgStart = Sprite(m.btnsBg, "btnsBgStart", "map_start").gameObject;
		// The start background sits at y -560.
		m.btnsBgStart.transform.localPosition = new Vector3(0, -560, 0);
		m.btnsBgEnd = Sprite(m.btnsBg, "btnsBgEnd", "map_start").gameObject;
		m.btnsBgPrafab_1 = btnsBg;
		m.dragBg = Sprite(scroll, "dragBg").gameObject;
		m.stageBtns = Obj(scroll, "stageBtns");
		m.friendBtns = Obj(scroll, "friendBtns");
		m.stageBtnPrefab = stageBtn;
		m.friendIcon = friendIcon;
		m.friendPanel = friendPanel;
		// Twenty-three blank textures.
		m.randomIcons = Enumerable.Range(0, 23).Select(i => (Texture)new Texture2D(1, 1)).ToArray();
		// While dragBg is in view, "touch" sends startDrag and then stopDrag to MenuManager.
		PressTargets.Add((m.gameObject, m.dragBg, "startDrag", "stopDrag"));

		Panel_selectStage st = Panel<Panel_selectStage>("Panel_Stage");
		GameObject sp = Inner(st);
		st.manager = m; st.resize = None;
		st.targetImg = Sprite(sp, "targetImg"); st.targetImg_bug = Sprite(sp, "targetImg_bug", "mode_2");
		st.star_1 = Sprite(sp, "star_1", "star_1_fill"); st.star_2 = Sprite(sp, "star_2", "star_2_fill"); st.star_3 = Sprite(sp, "star_3", "star_3_fill");
		st.questImg = Sprite(sp, "questImg");
		st.mission_1 = Obj(sp, "mission_1"); st.mission_2 = Obj(sp, "mission_2");
		st.smallMission_1 = Sprite(st.mission_1, "icon"); st.smallMission_1_Txt = Label(st.mission_1, "txt");
		st.smallMission_2 = Sprite(st.mission_2, "icon"); st.smallMission_2_Txt = Label(st.mission_2, "txt");
		st.levelImg = Sprite(sp, "levelImg", "level");
		st.stageTxt = Label(sp, "stageTxt"); st.scoreTxt = Label(sp, "scoreTxt");
		// playTxt is a child of playBtn and is the stage panel's only label.
		st.labels = new[] { Label(Btn(sp, "playBtn", st.gameObject, "startStage"), "playTxt") };
		Btn(sp, "closeBtn", st.gameObject, "close");
		m.stagePanel = st.gameObject;

		Panel_Roulette ro = Panel<Panel_Roulette>("Panel_Roulette");
		GameObject rp = Inner(ro);
		ro.manager = m; ro.resize = None;
		ro.spinPanel = Sprite(rp, "wheel", "roulette_1");
		// spinBtn and closeBtn are plain objects given messages through Send. Unlike buttons made
		// by Btn, they have no BtnAnim clip.
		ro.spinBtn = Obj(rp, "spinBtn");
		ro.spinTxtImg = Sprite(ro.spinBtn, "spinImg", "text_spin");
		ro.spinTxt = Label(ro.spinBtn, "spinTxt");
		ro.result = Clips(Sprite(rp, "result").gameObject, "Roulette_Result");
		ro.resultTxt = Label(ro.result, "resultTxt");
		ro.closeBtn = Obj(rp, "closeBtn");
		Send(ro.spinBtn, ro.gameObject, "btnClick");
		Send(ro.closeBtn, ro.gameObject, "close");
		m.roulettePanel = ro.gameObject;

		Panel_Bomb bo = Panel<Panel_Bomb>("Panel_Bomb");
		GameObject bp = Inner(bo);
		bo.manager = m; bo.resize = None;
		bo.bombImg = Sprites(bp, "bomb_", 6);
		bo.guageImg = Sprites(bp, "gauge_", 6);
		// Six plain objects, block_0 to block_5, each without a message.
		bo.blockBtn = Objs(bp, "block_", 6);
		bo.cost = Label(bp, "cost");
		Btn(bp, "upBtn", bo.gameObject, "bombLevelUp");
		Btn(bp, "closeBtn", bo.gameObject, "close");
		m.bombPanel = bo.gameObject;

		Panel_Shop shop = Shop();
		shop.manager = m;
		m.shopPanel = shop.gameObject;

		Panel_Collection co = Panel<Panel_Collection>("Panel_Collection");
		co.manager = m; co.resize = None;
		co.parent = ScrollGrid(co, 160, out co.scroll);
		co.questPrefab = quest;
		Btn(Inner(co), "closeBtn", co.gameObject, "close");
		m.collectPanel = co.gameObject;

		Panel_Help he = Panel<Panel_Help>("Panel_Help");
		he.manager = m; he.resize = None;
		Btn(Inner(he), "closeBtn", he.gameObject, "close");
		m.helpPanel = he.gameObject;

		Panel_notEnough ne = NotEnough();
		ne.manager = m;
		m.notEnoughPanel = ne.gameObject;

		Panel_Reward rw = Panel<Panel_Reward>("Panel_Reward");
		rw.manager = m;
		rw.parent = ScrollGrid(rw, 140, out rw.scroll);
		rw.rewardPrefab = reward;
		Btn(Inner(rw), "closeBtn", rw.gameObject, "close");
		m.rewardPanel = rw.gameObject;

		// At x -4000 this panel is out of InView's bound. Its closeBtn sends closeSaveData to
		// MenuManager.
		m.saveDataPanel = Obj(null, "Panel_SaveData", -4000, 0);
		Btn(m.saveDataPanel, "closeBtn", m.gameObject, "closeSaveData");

		Panel_UI_Side side = Comp<Panel_UI_Side>(null, "Panel_UI_Side");
		SideMenu(side, m);
		m.sideMenu = side;

		Panel_UI top = TopUI();
		top.manager = m;
		// Indexes 0 (ruby), 3 (heartPlus) and 4 (skullPlus) become buttons that send buyRuby,
		// buyHeart and buySkull to Panel_UI. Skull and heart stay plain objects.
		foreach (var (b, fn) in new[] { (0, "buyRuby"), (3, "buyHeart"), (4, "buySkull") }) Send(top.repos[b], top.gameObject, fn);
		Panel_UI_Bottom bottom = Bottom();
		bottom.manager = m;
		// Only the main menu's options get btn_5.
		Btn(bottom.optionPanel, "btn_5", bottom.gameObject, "menuClick");
		ExitPanel(m.gameObject);
	}

	public static void GamePlay () {
		PressTargets.Clear();
		GameObject go = Obj(null, "GameManager");
		GameManager g = go.AddComponent<GameManager>();
		// Both components sit on one object, so grid.gameObject is named GameManager. That is the
		// name "click" uses for changeNext.
		BubbleGrid grid = go.AddComponent<BubbleGrid>();
		g.mat = new[] { new Material(), new Material(), new Material() };
		GameObject board = Board(grid, -505, out g.shooter, out g.next, out g.rect, out g.cannon);
		g.bubblePanel = Child(board, "bubblePanel");
		g.effectPanle = Child(board, "effectPanel");
		g.endLine = Child(board, "endLine");
		g.bubblePrefab = bubble; g.popEffect = pop; g.boomEffect = fx; g.thunderEffect = fx; g.bombEffect = bomb; g.bugPrefab = bug;
		g.resizeObj = None; g.reposObj = None;

		Panel_showMode sm = Comp<Panel_showMode>(null, "Panel_showMode");
		GameObject smg = sm.gameObject;
		sm.manager = g; sm.resize = None; sm.repos = None;
		sm.popup = Popup(smg);
		sm.mission_1 = Obj(sm.popup, "mission_1", -70, -30); sm.mission_2 = Obj(sm.popup, "mission_2", -70, -90);
		sm.smallMission_1 = Sprite(sm.mission_1, "icon"); sm.smallMission_1_Txt = Label(sm.mission_1, "txt");
		sm.smallMission_2 = Sprite(sm.mission_2, "icon"); sm.smallMission_2_Txt = Label(sm.mission_2, "txt");
		sm.tutoObj = Obj(smg, "tuto");
		sm.tutoImg_1 = Sprite(sm.tutoObj, "tutoImg_1"); sm.tutoImg_2 = Sprite(sm.tutoObj, "tutoImg_2"); sm.modeTxt = Sprite(sm.tutoObj, "modeTxt");
		sm.howToPlay = Sprite(smg, "howToPlay", "how_to_play").gameObject;
		// The popup, the tutorial and howToPlay each send popupOut to the mode panel, so tapping
		// any of them dismisses it.
		foreach (GameObject b in new[] { sm.popup, sm.tutoObj, sm.howToPlay }) Send(b, smg, "popupOut");
		g.modePanel = smg;

		TimeBonus tb = Comp<TimeBonus>(null, "timeBonus");
		tb.img = Sprite(tb.gameObject, "hourglass", "hourglass_1");
		g.timeBonus = Clips(tb.gameObject, "TimeBonusAni_In", "TimeBonusAni_Out");
		g.winImg = Clips(Sprite(null, "winImg", "text_win").gameObject, "WinAnim");

		Panel_Review rv = Comp<Panel_Review>(null, "Panel_Review");
		rv.manager = g; rv.popup = Popup(rv.gameObject); rv.txt = Label(rv.popup, "txt");
		Btn(rv.popup, "okBtn", rv.gameObject, "goReview");
		Btn(rv.popup, "closeBtn", rv.gameObject, "close");
		g.reviewPanel = rv.gameObject;

		Panel_Mission mi = Comp<Panel_Mission>(null, "Panel_Mission");
		GameObject mg = mi.gameObject;
		mi.manager = g;
		mi.scoreTxt = Label(mg, "score"); mi.missionTxt = Label(mg, "missionTxt"); mi.getSkull = Label(mg, "skullTxt");
		mi.timeBonusScoreTxt = Label(mg, "timeBonusTxt"); mi.levelTxt = Label(mg, "levelTxt");
		// The mode sprite plays BtnAnim but sends no message.
		mi.mode = Clips(Sprite(mg, "mode").gameObject, "BtnAnim").GetComponent<UISprite>();
		mi.starFill = Sprite(mg, "starFill", "star_bar"); mi.starFill.width = 300;
		mi.star_1 = Sprite(mg, "star_1", "star_1_empty"); mi.star_2 = Sprite(mg, "star_2", "star_2_empty"); mi.star_3 = Sprite(mg, "star_3", "star_3_empty");
		mi.levelImg = Sprite(mg, "levelImg", "level");
		mi.startEffect = star;
		mi.timEffect = Clips(Sprite(mg, "timeEffect").gameObject, "TimeAnim");
		// Five plain objects, top_0 to top_4.
		mi.resize = None; mi.repos = Objs(mg, "top_", 5);
		g.mission = mi;

		Panel_GameUI ui = Panel<Panel_GameUI>("Panel_GameUI");
		GameObject ug = ui.gameObject;
		ui.manager = g;
		GameObject[] itemBtns = Enumerable.Range(0, 4).Select(i => Sprite(ug, "itemBtn_" + i, "bubble_item_" + i).gameObject).ToArray();
		// Send returns the item button, so each button gets its own "add" child showing "plus".
		// The array keeps those children in button order.
		ui.addBtn = itemBtns.Select(b => Sprite(Send(b, ug, "useItem"), "add", "plus")).ToArray();
		ui.itemCount = itemBtns.Select(b => Label(b, "count")).ToArray();
		ui.bombLevel = Label(ug, "bombLevel"); ui.gameLimit = Label(ug, "limit");
		ui.bombImg = Clips(Sprite(ug, "bomb").gameObject, "ReadyBomb").GetComponent<UISprite>();
		ui.bombGuage = Sprite(ug, "bombGauge", "gauge");
		ui.labels = new[] { Label(ug, "winScript") };
		// Nested under Panel_GameUI. Its buttons target the BuyItem object itself, as in "click
		// Panel_BuyItem buyItem".
		BuyItem bi = Comp<BuyItem>(ug, "Panel_BuyItem");
		GameObject bg = bi.gameObject;
		bi.gameUI = ui;
		bi.rubyTxt = Label(bg, "ruby"); bi.itemName = Label(bg, "name"); bi.itemScript = Label(bg, "script"); bi.itemCost = Label(bg, "cost");
		bi.itemImg = Sprite(bg, "img"); bi.cursor = Sprite(bg, "cursor", "cursor");
		bi.labels = new[] { bi.itemScript };
		Btn(bg, "buyBtn", bg, "buyItem");
		Btn(bg, "rubyBtn", bg, "buyRuby");
		Btn(bg, "closeBtn", bg, "close");
		ui.itemBuyPanel = bi;
		g.gameUI = ui;

		g.shop = Shop();
		g.shop.gameManager = g;
		g.notEnoughPanel = NotEnough();
		g.notEnoughPanel.gameManager = g;
		g.option = Bottom();
		g.option.gameManager = g;
		g.continuePanel = Comp<Panel_Continue>(null, "Panel_Continue");
		ContinuePanel(g.continuePanel, g);

		Panel_ExitLevel ex = Comp<Panel_ExitLevel>(null, "Panel_ExitLevel");
		g.exitPanel = ex.gameObject;
		g.exitPopup = Popup(ex.gameObject);
		ex.labels = new[] { Label(g.exitPopup, "txt") };
		// These buttons target GameManager, not the exit panel, as in "click GameManager
		// exitLevel".
		Btn(g.exitPopup, "exitBtn", go, "exitLevel");
		Btn(g.exitPopup, "cancelBtn", go, "gameResume");

		Panel_Win win = Comp<Panel_Win>(null, "Panel_Win");
		WinPanel(win, g);
		// The win panel's fields are filled first, then Slides adds the slide clips. Unlike
		// Panel<T>, its Out clip has no downMotionEnd event.
		g.winPanel = Slides(win.gameObject, "PanelUp", "PanelDown");
		// At y -3000, below OnScreen's bound, the panel stays hidden until PanelUp's slideIn
		// returns it to the origin.
		win.transform.localPosition = new Vector3(0, -3000, 0);

		Panel_Lose lo = Comp<Panel_Lose>(null, "Panel_Lose");
		GameObject lg = lo.gameObject;
		g.losePanel = Slides(lg, "PanelUp", "PanelDown");
		lg.transform.localPosition = new Vector3(0, -3000, 0);
		lo.manager = g;
		lo.stageTxt = Label(lg, "stageTxt"); lo.scoreTxt = Label(lg, "scoreTxt");
		lo.targetImg = Sprite(lg, "targetImg"); lo.targetImg_bug = Sprite(lg, "targetImg_bug", "mode_2");
		lo.levelImg = Sprite(lg, "levelImg", "level"); lo.questImg = Sprite(lg, "questImg");
		lo.mission_1 = Obj(lg, "mission_1"); lo.mission_2 = Obj(lg, "mission_2");
		lo.smallMission_1 = Sprite(lo.mission_1, "icon"); lo.smallMission_1_Txt = Label(lo.mission_1, "txt");
		lo.smallMission_2 = Sprite(lo.mission_2, "icon"); lo.smallMission_2_Txt = Label(lo.mission_2, "txt");
		// The retry button sends gotoMain to the lose panel's root.
		lo.labels = new[] { Label(Btn(lg, "retryBtn", lg, "gotoMain"), "retryTxt") };
		Btn(lg, "closeBtn", lg, "close");
	}

	public static void Battle () {
		PressTargets.Clear();
		GameObject go = Obj(null, "BattleManager");
		BattleManager b = go.AddComponent<BattleManager>();
		BubbleGrid grid = go.AddComponent<BubbleGrid>();
		// The three components share one object. Battle and RTM manager are linked in both
		// directions just below.
		RTMManager rtm = go.AddComponent<RTMManager>();
		rtm.battlePanel = b;
		b.manager = rtm;
		GameObject board = Board(grid, -590, out b.shooter, out b.next, out b.rect, out b.cannon);
		b.bubblePanel = Child(board, "bubblePanel");
		b.effectPanle = Child(board, "effectPanel");
		b.endLine = Child(board, "endLine");
		b.bubblePrefab = bubble; b.popEffect = pop;
		b.stageTestLabel = Label(board, "stageTest");
		b.searchLoading = Sprite(null, "searchLoading", "loading").gameObject;
		b.loading = Sprite(null, "loading", "loading").gameObject;

		b.rankingPanel = Slides(Obj(null, "Panel_Ranking"), "PanelUp", "PanelDown");
		// Ranking rows are laid out 110 apart.
		Obj(b.rankingPanel, "Grid").AddComponent<UIGrid>().cellHeight = 110;
		Btn(b.rankingPanel, "autoMatchBtn", go, "autoMatch");
		Btn(b.rankingPanel, "inviteBtn", go, "invite");

		Panel_BattleGameEnd e = Comp<Panel_BattleGameEnd>(null, "Panel_BattleGameEnd");
		GameObject eg = e.gameObject;
		// The same clips Panel<T> gives, with downMotionEnd after slideOut, but without an inner
		// "Panel" child.
		Slides(eg, "PanelUp", "PanelDown", "downMotionEnd");
		e.manager = b;
		e.resultTxt = Label(eg, "resultTxt");
		e.replayBtn = Sprite(eg, "replayBtn", "but_replay");
		// Only the replay button gets a collider. Tappable skips a button whose collider is
		// disabled, so turning this collider off takes replay out of "click" while close stays
		// reachable.
		Send(e.replayBtn.gameObject, eg, "replay").AddComponent<BoxCollider>();
		e.closeBtn = Sprite(eg, "closeBtn", "but_close");
		Send(e.closeBtn.gameObject, eg, "exit");
		e.winLose = Sprite(eg, "winLose");
		e.requestRematch = Sprite(eg, "requestRematch", "text_rematch").gameObject;
		e.flag = Sprite(eg, "flag"); e.icon = Comp<UITexture>(eg, "icon");
		e.playerName = Label(eg, "name"); e.point = Label(eg, "point"); e.addPoint = Label(eg, "addPoint");
		b.gameEndPanel = eg;

		b.exitPanel = ExitPanel(go).gameObject;
		Panel_UI ui = TopUI();
		ui.battleManager = b;
		b.uiPanel = ui.gameObject;
		// Passing side 1 places my icon at x 250, and -1 places the guest's at x -250.
		b.myIcon = Player("myIcon", 1);
		b.guestIcon = Player("guestIcon", -1);
		b.guestPanel = Comp<Panel_bubble_guest>(null, "Panel_bubble_guest");
		GuestPanel(b.guestPanel);
		b.bottomUI = Bottom();
		b.bottomUI.battleManager = b;
	}

	static void SideMenu (Panel_UI_Side side, MenuManager m) {
		side.manager = m;
		side.menu = Slides(Obj(side.gameObject, "menu", 10000), "side_In", "side_Out");
		Btn(side.gameObject, "menuBtn", side.gameObject, "openMenu");
		// The five buttons are named rouletteBtn, bombBtn and so on, and each sends the function
		// of the same name to the side panel.
		foreach (string fn in new[] { "roulette", "bomb", "quest", "reward", "battle" }) Btn(side.menu, fn + "Btn", side.gameObject, fn);
		side.newImg = Sprite(side.gameObject, "new", "icon_new").gameObject;
	}

	static void GuestPanel (Panel_bubble_guest p) {
		p.bubblePrefab = bubble;
		p.gameObject.AddComponent<BubbleGrid>();
		// The guest's board sits at (250, 450) at 0.3 scale.
		p.transform.localPosition = new Vector3(250, 450, 0);
		p.transform.localScale = new Vector3(0.3f, 0.3f, 1);
	}

	static void ContinuePanel (Panel_Continue c, GameManager g) {
		c.manager = g;
		c.popup = Popup(c.gameObject);
		c.img = Sprite(c.popup, "img");
		c.costTxt = Label(c.popup, "cost");
		c.labels = new[] { Label(c.popup, "title"), Label(c.popup, "script") };
		Btn(c.popup, "yesBtn", c.gameObject, "yes");
		Btn(c.popup, "noBtn", c.gameObject, "no");
	}

	static void WinPanel (Panel_Win w, GameManager g) {
		GameObject go = w.gameObject;
		w.manager = g;
		w.stageTxt = Label(go, "stageTxt"); w.scoreTxt = Label(go, "scoreTxt");
		w.levelImg = Sprite(go, "levelImg", "level"); w.questImg = Sprite(go, "questImg");
		w.star_1 = Sprite(go, "star_1", "star_1_fill"); w.star_2 = Sprite(go, "star_2", "star_2_fill"); w.star_3 = Sprite(go, "star_3", "star_3_fill");
		w.labels = new[] { Label(Btn(go, "nextBtn", go, "nextStage"), "nextTxt") };
		Btn(go, "closeBtn", go, "close");
	}

	static PlayerInfo Player (string name, float side) {
		PlayerInfo p = Comp<PlayerInfo>(null, name);
		// At y 560 the icons stay inside OnScreen's 660 bound, and at x ±250 inside its 400 bound.
		p.transform.localPosition = new Vector3(250 * side, 560, 0);
		GameObject go = p.gameObject;
		p.flag = Sprite(go, "flag"); p.grade = Sprite(go, "grade"); p.icon = Comp<UITexture>(go, "icon");
		p.playerName = Label(go, "name"); p.win = Label(go, "win"); p.lose = Label(go, "lose"); p.point = Label(go, "point");
		return p;
	}
}
}
