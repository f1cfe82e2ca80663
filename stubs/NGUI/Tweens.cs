// Stand-in for NGUI: the tweens (UITweener, TweenPosition, TweenAlpha, TweenScale).
using UnityEngine;

// Runs once over duration while enabled, then turns itself off and sends callWhenFinished to eventReceiver.
public abstract class UITweener : MonoBehaviour {
	public enum Method { Linear, EaseIn, EaseInOut }

	public Method method;
	public float duration = 1f;
	public GameObject eventReceiver;
	public string callWhenFinished;
	float factor;

	public void Update () {
		// Only a single forward run exists here, with no start delay and no loop or ping-pong
		// style, both of which NGUI's UITweener has.
		factor = duration > 0 ? factor + Time.deltaTime / duration : 1f;
		if (factor > 1f) factor = 1f;
		float f = factor;
		if (method == Method.EaseIn) f = f * f;
		else if (method == Method.EaseInOut) f = f * f * (3f - 2f * f);
		Sample(f);
		if (factor < 1f) return;
		factor = 0;
		enabled = false;
		if (eventReceiver != null && !string.IsNullOrEmpty(callWhenFinished)) eventReceiver.SendMessage(callWhenFinished);
	}

	protected abstract void Sample (float f);
}

public class TweenPosition : UITweener {
	public Vector3 from;
	public Vector3 to;

	protected override void Sample (float f) {
		transform.localPosition = from + (to - from) * f;
	}
}

public class TweenScale : UITweener {
	public Vector3 from = new Vector3(1, 1, 1);
	public Vector3 to = new Vector3(1, 1, 1);

	protected override void Sample (float f) {
		transform.localScale = from + (to - from) * f;
	}
}

public class TweenAlpha : UITweener {
	public float from = 1f;
	public float to = 1f;

	protected override void Sample (float f) {
		GetComponent<UIWidget>().alpha = from + (to - from) * f;
	}
}
