/*
 * Pops in a ladybug sprite and flies it to a fixed point while it flaps between two frames. On
 * arrival it tells GameManager, then destroys itself.
 */
using UnityEngine;

public class ladyBugAni : MonoBehaviour {
	
	private UISprite sprite;
	
	private bool isView = false;
	
	private float t = 0.1f;
	
	private int imgNum = 3;

	// Use this for initialization
	void Start () {
		sprite = GetComponent<UISprite>();
		
		GetComponent<TweenScale>().enabled = true;
		Invoke("initMotion", 0.2f);
		Invoke("init", 0.6f);
	}
	
	void initMotion() {
		isView = true;
	}
	
	void init() {
		Vector3 pos = new Vector3(264, 596, 0);
		// The target x is scaled down only when Vars.screenWid is below 1.
		if(Vars.screenWid < 1) {
			pos = new Vector3(264 * Vars.screenWid, 596, 0);
		}
		
		float dx = transform.localPosition.x - pos.x;
		float dy = transform.localPosition.y - pos.y;		
		// This is the angle of the vector from the target to the bug, turned 90 degrees so the
		// sprite faces along its path.
		float rotationZ = Mathf.Atan2(dy, dx) * 180 / Mathf.PI; 
		transform.localEulerAngles = new Vector3(0, 0, rotationZ+90);
		
		float dis = Vector3.Distance(transform.localPosition, pos);
		
		TweenPosition tp = gameObject.AddComponent<TweenPosition>();
        tp.from = transform.localPosition;
        tp.to = pos;
        // Keeps a constant speed of 800 units per second: a distance of 400 takes 0.5 seconds.
        tp.duration = dis / 800;
		tp.eventReceiver = gameObject;
		tp.callWhenFinished = "moveEnd";
        tp.enabled = true;	
		
		Singleton<AudioManager>.Instance.Play(Vars.sound.getSnd("snd_bug"));
	}
	
	void moveEnd() {
		
		if(GameObject.Find("GameManager")) {
			GameObject.Find("GameManager").SendMessage("getBug");
		}
		
		GameObject.Destroy(gameObject);
	}
	
	// Update is called once per frame
	void Update () {
	
		if(isView == false) return;
		
		
		if(t > 0) {
			
			t -= Time.deltaTime;
			
			if(t <= 0) {
				t = 0.1f;
				// imgNum starts at 3, so the first swap shows bug_4.
				if(imgNum == 4) {
					imgNum = 3;
					sprite.spriteName = "bug_2"; 
				}
				else {
					imgNum = 4;
					sprite.spriteName = "bug_4";
				}
			}
		}
	}
}
