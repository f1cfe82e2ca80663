/*
 * Moves a bubble along a ballistic arc for a short random lifetime, then plays a chain sound,
 * sends itself to the GameManager object's getScore handler and destroys itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LastBubbleEffect : MonoBehaviour {
	public float gravity = 5;
	public float initialVelocity = 10;
	public float initialAngle;
	public float lowerLimit;

	private Transform _trans;
	private Vector2 _velocity, _gravity;
	private bool stop;

	void Start () {
		_trans = transform;
		_velocity = new Vector2 (initialVelocity * Mathf.Cos (initialAngle * Mathf.Deg2Rad), 2.3f);
		_gravity = new Vector2 (0, -gravity);
		// Replaces any inspector value with a countdown of 1.0 to 1.6 seconds, e.g. 65 / 50 = 1.3.
		lowerLimit = UnityEngine.Random.Range(50f, 80f) / 50f;
	}

	void Update () {
		if(stop)
			return;

		lowerLimit -= Time.deltaTime;

		// Displacement is v·t + ½·g·t² using the velocity from the start of the frame, before the
		// velocity is advanced.
		_trans.MoveBy (_velocity * Time.deltaTime + 0.5f * _gravity * Time.deltaTime * Time.deltaTime);
		_velocity += _gravity * Time.deltaTime;

		if(_trans.localPosition.x > GameConfig.LeftBound || _trans.localPosition.x < GameConfig.RightBound)
		{
			_velocity.x *= -1;
		}

		if (lowerLimit <= 0)
		{
			stop = true;
			delete ();
		}
	}

	void delete() {
		AudioManager.Instance.Play(Vars.sound.getSnd("snd_chain"));
		GameObject.Find("GameManager").SendMessage("getScore", gameObject, SendMessageOptions.DontRequireReceiver);

		Destroy (gameObject);
	}

	void OnCollisionEnter() {
	}
}
