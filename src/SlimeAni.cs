/*
 * Plays a shrinking slime animation by stepping sprite frames through chained Invoke calls, then
 * sets the parent Bubble's image and removes itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class SlimeAni : MonoBehaviour {

	private UISprite sprite;
	private int textureNum = 1;

	public Bubble parent; //참조 변수

	// Use this for initialization
	void Start () {
		sprite= GetComponent<UISprite>();
		sprite.spriteName = "slime_1";
		transform.localScale = new Vector3 (1.7f, 1.7f, 1f);
		init ();
	}

	// Update is called once per frame
	void Update () {

	}

	void init()
	{
		textureNum = 1;
		Invoke ("changeTexture", 0.1f);
	}

	void changeTexture()
	{
		textureNum++;
		// Frames 2 to 6 are shown 0.15 s apart; the step that reaches 7 ends the effect instead of
		// showing a frame.
		if (textureNum >= 7)
			removeEff ();
		else
		{
			transform.localScale -= new Vector3 (0.1f, 0.1f, 1);
			sprite.spriteName= "slime_"+textureNum;
			Invoke ("changeTexture", 0.15f);
		}
	}

	void removeEff()
	{
		parent.setImg (18);
		Destroy (gameObject);
	}
}
