/*
 * Plays a one-off clear effect: a texture is revealed one tenth at a time by sliding its UV rect,
 * and a score label fades out before the object destroys itself.
 */
using UnityEngine;

public class clearEffect : MonoBehaviour {
	
	public System.Collections.Generic.List<Texture2D> tex;
	
	private UITexture texture;
	
	private int textureNum = 0;
	
	private float rectX = 0;
	
	private Rect uvRect;
	
	public UILabel txt;

	// Use this for initialization
	void Start () {
		texture = GetComponent<UITexture>();
		
		uvRect = new Rect(rectX, 0, 0.1f, 1.0f);
		texture.uvRect = uvRect;
		
		if(tex.Count > 0) {
			Invoke("changeTexture", 0.1f);
		}
		else {
			// With no textures, the object removes itself after one second.
			Invoke("removeEff", 1.0f);
		}
	}
	
	void Update () {
	
	}
	
	void changeTexture() {
		
		textureNum++;
		
		// Ten steps of 0.1 cover UV x from 0 to 0.9. On the tenth call the texture is hidden
		// instead.
		if(textureNum >= 10) {
			texture.enabled = false;
		}
		else {
			rectX += 0.1f;
			uvRect = new Rect(rectX, 0, 0.1f, 1.0f);
			texture.uvRect = uvRect;
			
			Invoke("changeTexture", 0.07f);
		}
	}
	
	void setScoreTxt(int num) {
		txt.text = string.Empty + num;
		
		if(num == 0) {
			txt.text = string.Empty;
		}
		
		TweenAlpha ta = txt.gameObject.AddComponent<TweenAlpha>();
		ta.from = 1.0f;
		ta.to = 0f;
		ta.duration = 1.0f;
		ta.method = UITweener.Method.EaseIn;
		ta.enabled = true;
		ta.eventReceiver = gameObject;
		ta.callWhenFinished = "removeEff";
	}
	
	void removeEff() {
		GameObject.Destroy(gameObject);
	}
}
