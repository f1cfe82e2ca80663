/*
 * Help panel kept off-screen at x 8000; close plays the button sound and asks the menu manager for
 * the map, and downMotionEnd moves it off-screen and calls panelUp.
 */
using UnityEngine;

public class Panel_Help : MonoBehaviour 
{
	public MenuManager manager;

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

		transform.localPosition = new Vector3(8000,0,0);
	}
	
	void Update () 
	{
		
	}
	
	void close()
	{
		AudioManager.Instance.Play (Vars.sound.getSnd ("snd_btn"),0.3f);

		manager.changeMenu(PanelName.Map);
	}
	
	void hide()
	{
		transform.localPosition = new Vector3(8000,0,0);
	}

	void downMotionEnd()
	{
		transform.localPosition = new Vector3(8000,0,0);
		manager.panelUp();
	}
}
