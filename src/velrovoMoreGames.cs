/*
 * Animates a "more games" button by cycling its sprite through button_more00 to button_more09.
 * Each frame lasts 0.2 s, except frame 09, which holds for 1.15 s.
 */
using UnityEngine;

public class velrovoMoreGames : MonoBehaviour {

	bool aniStart;
	int aniNum;
	float t = 0.2f;

	// Use this for initialization
	void Start () {
		aniStart = true;
	}
	
	// Update is called once per frame
	void Update () {
		if(aniStart){
			t-=Time.deltaTime;
			
			if(t <= 0){
				t = 0.2f;
				// The longer time is set while aniNum is still 8, so it applies to frame 9, shown
				// next.
				if(aniNum == 8) t = 1.15f;

				aniNum ++;
				if(aniNum == 10) aniNum = 0;
				GetComponent<UISprite>().spriteName = "button_more0"+aniNum;
			}
		}
	}

	void startAni(){
		aniStart = true;
	}

	/// <summary>
	/// Resets the frame counter but leaves the current sprite on screen.
	/// </summary>
	void stopAni(){
		aniNum = 0;
		aniStart = false;
	}
}
