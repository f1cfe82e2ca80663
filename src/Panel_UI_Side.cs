using UnityEngine;

/// <summary>
/// Side menu of the map. Each is* flag marks a panel with something new (a spin left, a bomb level
/// the skulls cover, a quest or an achievement reward to claim); the badge shows while any is set.
/// </summary>
public class Panel_UI_Side : MonoBehaviour {

	public MenuManager manager;
	public GameObject menu;
	public GameObject newImg;

	public bool menu_in;
	public bool isSkull;
	public bool isQuest;
	public bool isReward;
	public bool isRoullet;

	void Awake () {
		newImg.SetActive(false);
	}

	public void viewNew () {
		newImg.SetActive(true);
	}

	public void hideNew () {
		newImg.SetActive(isSkull || isQuest || isReward || isRoullet);
	}

	void openMenu () {
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"), 0.3f);
		if (menu_in) outMenu();
		else {
			menu_in = true;
			menu.animation.Play("side_In");
		}
	}

	public void outMenu () {
		if (! menu_in) return;
		menu_in = false;
		menu.animation.Play("side_Out");
	}

	void openPanel (PanelName panelName) {
		if (!Vars.isBtnEnabled) return;
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"), 0.3f);
		outMenu();
		manager.changeMenu(panelName);
	}

	void roulette () { openPanel(PanelName.Roulette); }
	void bomb () { openPanel(PanelName.Bomb); }
	void quest () { openPanel(PanelName.Collection); }
	void reward () { openPanel(PanelName.Reward); }

	void battle () {
		if (!Vars.isBtnEnabled) return;
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_btn"), 0.3f);
		outMenu();
		manager.gotoBattle();
	}
}
