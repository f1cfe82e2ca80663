/*
 * Marks a map stage with the friends who reached it. The first loadImg or loadRandomImg call sets
 * the picture, and every call records its player id. viewFriendList passes those ids to the
 * manager to open the larger list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
public class FriendIcon : MonoBehaviour {

	public UITexture Img;
	public UISprite bg;
	public UILabel countTxt;
	public UILabel nameTxt;
	/// <summary>
	/// Starts at 1, so the first addPlayer shows a badge of 2.
	/// </summary>
	private int count = 1;
	private int stage;
	public bool isLoaded = false;
	private string imgUrl = string.Empty;
	private List<string> ids = new List<string> ();

	void Awake () {
		bg.enabled = false;
		countTxt.enabled = false;
		nameTxt.enabled = false;
	}
	public void loadImg(string url, string uid, int s) {
		stage = s;
		ids.Add (uid);
		if(isLoaded){
			return;
		}else{
			isLoaded = true;
		}
		imgUrl = url;
		StartCoroutine(load());
	}

	public void loadRandomImg(Texture texture, string uid, int s) {
		stage = s;
		ids.Add (uid);
		// loadRandomImg never sets isLoaded, so a later loadImg can still replace a stock picture.
		if(isLoaded){
			return;
		}
		Img.mainTexture = texture;
	}

	IEnumerator load() {
		WWW www = new WWW(imgUrl);
		yield return www;
		Img.mainTexture = www.texture;
		www.Dispose();
	}

	public void addPlayer () {
		count++;
		bg.enabled = true;
		countTxt.enabled = true;
		countTxt.text = count.ToString();
		Debug.Log ("add Friend ----- " + count + "    " + gameObject.name);
	}

	void viewFriendList () {
		MenuManager manager = GameObject.Find ("MenuManager").GetComponent<MenuManager> ();
		manager.makeFriendBigIcon (ids, transform.localPosition, stage);
	}

	public void setName(string pName) {
		nameTxt.enabled = true;
		nameTxt.trueTypeFont = Vars.fontManager.checkCharTexture (pName);
		nameTxt.text = pName;
	}

	public void isMy () {
		GetComponent<UISprite>().color = new Color(0, 1, 1);
		// Setting isLoaded makes later loads only record ids, leaving this icon's picture alone.
		isLoaded = true;
	}
}
