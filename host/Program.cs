// The start: registers the scene builders, loads the first scene and runs frames while it reads
// commands from standard input, one a line (see README). At the end of input it exits.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;

namespace Host {
public static class Program {
	public static void Main (string[] args) {
		if (args.Length > 0) PlayerPrefs.path = args[0];
		Scenes.Register();
		Application.LoadLevel(Scenes.First);
		Engine.Run(0.1f);
		string line;
		while ((line = Console.ReadLine()) != null) {
			string[] a = line.Trim().Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
			if (a.Length == 0 || a[0].StartsWith("#")) continue;
			Console.WriteLine("> " + line.Trim());
			try {
				Command(a);
			} catch (Exception e) {
				Console.WriteLine("error: " + e.Message);
			}
			Engine.Run(0.1f);
		}
	}

	static float F (string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

	public static void Command (string[] a) {
		switch (a[0]) {
		case "touch": Touch(F(a[1]), F(a[2])); break;
		case "key": Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), a[1], true)); break;
		case "click": Click(a[1], a[2], a.Length > 3 ? a[3] : null); break;
		case "wait": Engine.Run(F(a[1])); break;
		case "agree":
			GameObject agreed = GameObject.Find("AgreedObject");
			agreed.SendMessage("agreedPersonSuccess", "Y");
			agreed.SendMessage("agreedUseSuccess", "Y");
			break;
		case "peer": Peer(a); break;
		case "show": Show(a.Length > 1 && a[1] == "all"); break;
		default: Console.WriteLine("unknown command: " + a[0]); break;
		}
	}

	// Press, hold a frame, release; NGUI's press and release reach the drag area under the finger.
	static void Touch (float x, float y) {
		var targets = Scenes.PressTargets.Where(t => InView(t.area.transform)).ToList();
		Input.SetMouse(x, y, true);
		foreach (var t in targets) t.target.SendMessage(t.press);
		Engine.Step();
		Engine.Step();
		Input.SetMouse(x, y, false);
		foreach (var t in targets) t.target.SendMessage(t.release);
		Engine.Step();
	}

	// A tap: the OnClick of a button of the scene that is active, enabled (its UIButtonMessage, and its
	// collider where it has one) and on screen, and whose message sends FUNCTION to OBJECT (named BUTTON
	// when given). Nothing else is reached.
	static void Click (string obj, string fn, string button) {
		UIButtonMessage tap = UnityEngine.Object.FindObjectsOfType(typeof(UIButtonMessage)).Cast<UIButtonMessage>().FirstOrDefault(m =>
			m.enabled && m.functionName == fn && (m.target != null ? m.target : m.gameObject).name == obj
			&& (button == null || m.name == button) && Tappable(m));
		if (tap == null) Console.WriteLine("no button sends " + fn + " to " + obj);
		else tap.OnClick();
	}

	// Its collider on, and on screen; inside a scroll list, its list's panel in view.
	static bool Tappable (Component button) {
		Collider c = button.GetComponent<Collider>();
		if (c != null && !c.enabled) return false;
		for (Transform t = button.transform.parent; t != null; t = t.parent)
			if (t.GetComponent<UIPanel>() != null) return InView(t);
		return OnScreen(button.transform);
	}

	// Inside the 768 x 1280 screen the UI is laid out for (widened by Vars.screenWid).
	static bool OnScreen (Transform t) {
		return InView(t) && Math.Abs(t.position.y) <= 660;
	}
	// Its x alone: a scroll list's panel (and the map's drag area) spans the list's whole length.
	static bool InView (Transform t) {
		return t.gameObject.activeInHierarchy && Math.Abs(t.position.x) <= 400 * Math.Max(1f, Vars.screenWid);
	}

	static string Path (Component c) {
		Transform p = c.transform.parent;
		return (p != null ? p.name + "/" : "") + c.name;
	}

	static void Peer (string[] a) {
		GooglePlayRTM rtm = SA_Singleton<GooglePlayRTM>.instance;
		switch (a[1]) {
		case "status":
			GP_RTM_RoomStatus s = a[2] == "searching" ? GP_RTM_RoomStatus.ROOM_STATUS_AUTO_MATCHING
				: a[2] == "connecting" ? GP_RTM_RoomStatus.ROOM_STATUS_CONNECTING : GP_RTM_RoomStatus.ROOM_STATUS_ACTIVE;
			rtm.RemoteRoomStatus(s);
			break;
		case "send": rtm.RemoteSend(string.Join(" ", a.Skip(2))); break;
		case "left": rtm.RemotePeerLeft(); break;
		case "disconnect": rtm.RemotePeersDisconnected(); break;
		case "invite": rtm.RemoteInvite(a[2], string.Join(" ", a.Skip(3))); break;
		case "score":
			SA_Singleton<GooglePlayManager>.instance.RemoteSubmitScore(a[2], a[3], a[4], long.Parse(a[5]));
			break;
		case "sent":
			foreach (string m in rtm.sent) Console.WriteLine("  sent " + m);
			rtm.sent.Clear();
			break;
		}
	}

	// The loaded scene, the labels and sprites on screen (every active one with "all"), and the values a player sees.
	static void Show (bool all) {
		Console.WriteLine("scene " + Application.loadedLevelName);
		Func<UIWidget, bool> seen = w => w.enabled && w.alpha > 0 && (all ? w.gameObject.activeInHierarchy : OnScreen(w.transform));
		foreach (UILabel l in UnityEngine.Object.FindObjectsOfType(typeof(UILabel)).Cast<UILabel>().Where(l => seen(l) && !string.IsNullOrEmpty(l.text)))
			Console.WriteLine("  label " + Path(l) + ": " + l.text.Replace("\n", "\\n"));
		List<UISprite> sprites = UnityEngine.Object.FindObjectsOfType(typeof(UISprite)).Cast<UISprite>().Where(s => seen(s) && !string.IsNullOrEmpty(s.spriteName)).ToList();
		Console.WriteLine("  sprites " + string.Join(" ", sprites.Where(s => !s.name.StartsWith("bubble_")).Select(s => Path(s) + "=" + s.spriteName)));
		// The parked bubbles ("bubble_ROW_COL") of each board, a line a row, as COL=sprite.
		foreach (var board in sprites.Where(s => s.name.StartsWith("bubble_")).GroupBy(s => s.transform.parent.name)) {
			Console.WriteLine("  board " + board.Key);
			foreach (var row in board.GroupBy(s => int.Parse(s.name.Split('_')[1])).OrderBy(r => r.Key))
				Console.WriteLine("    row " + row.Key + ": " + string.Join(" ", row.OrderBy(s => int.Parse(s.name.Split('_')[2]))
					.Select(s => s.name.Split('_')[2] + "=" + s.spriteName.Replace("bubble_", ""))));
		}
		Console.WriteLine("  ruby " + Vars.myRuby + " heart " + Vars.myHeart + "/" + Vars.maxHeart + " skull " + Vars.mySkull
			+ " items " + Vars.myItem_0 + "," + Vars.myItem_1 + "," + Vars.myItem_2 + "," + Vars.myItem_3 + " bombLevel " + Vars.bombLevel);
		Console.WriteLine("  stage " + Vars.stage + " clearStage " + Vars.clearStage + " totalStar " + Vars.totalStar
			+ " win " + Vars.win + " lose " + Vars.lose + " point " + Vars.point + " country " + Vars.countryCode
			+ " language " + (Vars.fontManager != null ? Vars.fontManager.languageCode : "-")
			+ (Application.quitRequested ? " quit" : "") + (Application.openedURLs.Count > 0 ? " opened " + string.Join(" ", Application.openedURLs) : ""));
	}
}
}
