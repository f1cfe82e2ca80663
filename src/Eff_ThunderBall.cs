/*
 * Plays a looping lightning sprite animation on a UITexture by chaining Invoke calls, each step
 * scheduling the next. The texture is read as five columns, each 0.2 of the UV width, and rectX
 * advances one column per step. A cycle runs init, change000, change00, change0, change1, change2,
 * change3 and change5, then calls init again after 2 s. rectX and uvRect are shared across the
 * steps.
 */
using UnityEngine;

public class Eff_ThunderBall : MonoBehaviour {

	UITexture texture;
	float rectX;
	Rect uvRect;

	public float frameTime = 0.1f;
	public int randomRotationRange = 35;
	// Use this for initialization
	void Start () {
		texture = GetComponent<UITexture>();
		texture.enabled = false;
		init();
	}

	void Update () {
	}

	void init(){
		rectX = 0;
		uvRect = new Rect(rectX,0,0.2f,1);
		// Random.Range with ints excludes 20, so the delay is 0.0 to 1.9 s in tenths.
		float time = Random.Range(0,20) / 10f;
		Invoke("change000",time);
	}

	void change000(){
		texture.enabled = true;
		// init does not apply uvRect, so the first visible frame is the second column (x = 0.2).
		rectX += 0.2f;
		uvRect = new Rect(rectX,0,0.2f,1);
		texture.uvRect = uvRect;
		transform.localScale = new Vector3(0.4f,0.4f,0);

		// The integer Random.Range excludes its maximum. With the default of 35, the angle is −35
		// to 34 degrees.
		transform.localEulerAngles = new Vector3(0,0,-randomRotationRange + Random.Range(0,randomRotationRange*2));
		Invoke("change00",0.07f);
	}
	void change00(){
		transform.localScale = new Vector3(0.6f,0.6f,0);
		Invoke("change0",0.07f);
	}
	
	void change0(){
		transform.localScale = new Vector3(0.9f,0.9f,0);
		Invoke("change1",0.1f);
	}
	
	void change1(){
		rectX += 0.2f;
		uvRect = new Rect(rectX,0,0.2f,1);
		texture.uvRect = uvRect;
		transform.localScale = new Vector3(1f,1f,0);
		Invoke("change2",0.1f);
	}
	
	void change2(){
		rectX += 0.2f;
		uvRect = new Rect(rectX,0,0.2f,1);
		texture.uvRect = uvRect;
		transform.localScale = new Vector3(1f,1f,0);
		Invoke("change3",0.1f);
	}
	
	void change3(){
		// After this step rectX is 0.8, the last column (0.8–1.0).
		rectX += 0.2f;
		uvRect = new Rect(rectX,0,0.2f,1);
		texture.uvRect = uvRect;
		transform.localScale = new Vector3(1.05f,1.05f,0);
		// Goes straight to change5 and ends the cycle.
		Invoke("change5",0.1f);
	}

	void change4(){
		rectX += 0.2f;
		uvRect = new Rect(rectX,0,0.2f,1);
		texture.uvRect = uvRect;
		transform.localScale = new Vector3(1.1f,1.1f,0);
		Invoke("change5",0.1f);
	}
	
	void change5(){
		transform.localScale = new Vector3(0,0,0);
		texture.enabled = false;
		Invoke("init",2f);
	}
	
	/// <summary>
	/// CancelInvoke drops every pending step before restarting. Without it, the old chain would
	/// keep running alongside the new one.
	/// </summary>
	void removeEff(){
		CancelInvoke();
		init();
	}
}
