/*
 * Runs the exit confirmation popup: init brings it on-screen with the banner shown, and Update
 * keeps pinning it at the origin while isInit stays set. exit sends an exitGame message to the
 * parent when a BattleManager object exists, and otherwise quits the application. cancel plays the
 * out animation, and 0.3 seconds later hide moves the panel off-screen and sends exitCancel to the
 * parent.
 */
using UnityEngine;

public class Panel_Exit : MonoBehaviour 
{
	public GameObject parent;
	public GameObject popup;
	public GameObject[] resize;
	
	public UILabel[] labels;
	
	bool isInit;
	
	void Start () 
	{
		if (Vars.fontManager != null)
		{
			Vars.fontManager.getFont (labels);
			
			labels[0].text = Vars.fontManager.rang["exitgame"];
		}
		
		resizeObj(resize);
		
		transform.localPosition = new Vector3(2000,0,0);
	}
	
	public void resizeObj(GameObject[] obj)
	{
		for (int n = 0; n < obj.Length; n++ )
		{
			// Only x is scaled by screenWid; y is kept and z is set to 0.
			obj[n].transform.localScale = new Vector3(obj[n].transform.localScale.x * Vars.screenWid,obj[n].transform.localScale.y,0);
		}
	}
	
	void init ()
	{
		if(GPGS.Instance.banner !=null) GPGS.Instance.banner.Show();
		
		isInit = true;
		transform.localPosition = new Vector3(0,0,0);
		popup.animation.Play("Exit_In");
	}
	
	void exit()
	{
		if (GameObject.Find("BattleManager"))
		{
			parent.SendMessage("exitGame");
		}
		else
		{
			AudioManager.Instance.Play (Vars.sound.getSnd ("snd_btn"),0.3f);
			Application.Quit();
		}
	}
	
	void Update()
	{
		if (isInit)
		{
			transform.localPosition = new Vector3(0,0,0);
		}
	}
	
	void cancel()
	{
		isInit = false;
		if(GPGS.Instance.banner !=null) GPGS.Instance.banner.Hide();
		
		AudioManager.Instance.Play (Vars.sound.getSnd ("snd_btn"),0.3f);
		
		popup.animation.Play("Exit_Out");
		
		Invoke("hide",0.3f);
	}
	
	void hide()
	{
		transform.localPosition = new Vector3(2000,0,0);
		parent.SendMessage ("exitCancel");
	}
	
	void callHome()
	{
		AndroidGoogleAnalytics.instance.SendEvent ("CallShop", GPGS.Instance.countryCode, Vars.clearStage.ToString() , 1 );
		Application.OpenURL("https://play.google.com/store/apps/dev?id=0000000000000000000");
	}
}
