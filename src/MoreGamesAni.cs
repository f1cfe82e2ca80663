using UnityEngine;

/// <summary>
/// Cycles the more-games button through eight frames. Frames 1 and 8 hold for 0.5 seconds and the
/// rest for 0.1, so a full loop takes 1.6 seconds; Invoke chaining keeps it running until the
/// object is destroyed.
/// </summary>
public class MoreGamesAni : MonoBehaviour {

    UISprite sprite;

	// Use this for initialization
	void Start () {
        sprite = GetComponent<UISprite>();
        ani_1();
	}

    void Update(){
    }

    void ani_1(){
        sprite.spriteName = "but_more_1";
        Invoke("ani_2", 0.5f);
    }

    void ani_2(){
        sprite.spriteName = "but_more_2";
        Invoke("ani_3", 0.1f);
    }

    void ani_3(){
        sprite.spriteName = "but_more_3";
        Invoke("ani_4", 0.1f);
    }

    void ani_4(){
        sprite.spriteName = "but_more_4";
        Invoke("ani_5", 0.1f);
    }

    void ani_5(){
        sprite.spriteName = "but_more_5";
        Invoke("ani_6", 0.1f);
    }

    void ani_6(){
        sprite.spriteName = "but_more_6";
        Invoke("ani_7", 0.1f);
    }

    void ani_7(){
        sprite.spriteName = "but_more_7";
        Invoke("ani_8", 0.1f);
    }

    void ani_8(){
        sprite.spriteName = "but_more_8";
        Invoke("ani_1", 0.5f);
    }
}
