/*
 * Cycles an hourglass sprite through frames hourglass_1 to hourglass_7 on Invoke timers. stopAni
 * resets it to frame 1 and cancels the timers.
 */
using UnityEngine;

public class TimeBonus : MonoBehaviour {
	
	public UISprite img;
	
	private int imgNum = 1;
	
	void startAni() {
		Invoke("changeImg", 0.1f);
	}
	
	void changeImg() {
		imgNum++;
		if(imgNum == 8) {
			imgNum = 1;
		}
		
		img.spriteName = "hourglass_"+imgNum;
		img.MakePixelPerfect();
		
		if(imgNum == 1) {
			Invoke("changeImg", 0.2f);		
		}
		else {
			Invoke("changeImg", 0.1f);		
		}
	}
	
	void stopAni() {
		img.spriteName = "hourglass_1";
		img.MakePixelPerfect();
		
		CancelInvoke();
	}
}
