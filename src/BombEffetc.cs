/*
 * Plays an explosion by swapping a UITexture's image through a texture list on timed Invoke calls,
 * then hides it, notifies the GameManager object and destroys itself.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// 爆炸特效
/// 通过多张图片切换
/// </summary>
public class BombEffetc : MonoBehaviour {

	public List<Texture2D> tex;
	
    private UITexture texture;

    private int textureNum = 0;
	// Use this for initialization
	void Start () {
        texture = GetComponent<UITexture>();

        Invoke("changeTexture", 0.1f);
	}

    void changeTexture() {
        // Frame 0 is never assigned here, so it shows whatever the UITexture already has; with 3
        // textures, indices 1 and 2 display, then 3 ends the effect.
        textureNum++;

        if (textureNum >= tex.Count) {

            texture.enabled = false;

            GameObject.Find("GameManager").SendMessage("gameEnd_boomMotionEnd", SendMessageOptions.DontRequireReceiver);
            Destroy(gameObject);

            return;
        }

        texture.mainTexture = tex[textureNum];
		
		Invoke("changeTexture", 0.07f);
    }

}
