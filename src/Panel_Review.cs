/*
 * Keeps the review popup offscreen until init centres it and plays its entry animation; both
 * leaving the popup through a store review and closing it reload the Main scene, and a review also
 * stores a flag in PlayerPrefs.
 */
using UnityEngine;

public class Panel_Review : MonoBehaviour {
	public GameManager manager;
	public UILabel txt;
	public GameObject popup;
	// Use this for initialization
	void Start () {
		this.transform.localPosition = new Vector3 (0, -2000, 0);
		
		if(Vars.fontManager != null){
			txt.text = Vars.fontManager.rang["review1"]+"\n"+Vars.fontManager.rang["review2"];
		}
	}
	
	void init () {
		this.transform.localPosition = new Vector3 (0, 0, 0);
		
		popup.animation.Play("Exit_In");
	}


	void goReview(){
		PlayerPrefs.SetInt("review",1);
		AndroidNativeUtility.OpenAppRatingPage( "market://details?id=com.velrovo.bs_king2" );
		Application.LoadLevel("Main");
	}
	void close(){
		popup.animation.Play("Exit_Out");
		
		// The delay lets Exit_Out play before the scene changes.
		Invoke("closePopup",0.5f);
	}
	void closePopup(){
		Application.LoadLevel("Main");
	}
}
