// Stand-in for NGUI: panels, grid, scrolling, button messages and NGUITools.AddChild.
using UnityEngine;

public class UIPanel : MonoBehaviour {
	public Vector4 baseClipRegion;
}

public class UIDragScrollView : MonoBehaviour {
}

// Lays its active children out in one column, cellHeight apart, on the Update after repositionNow is set.
public class UIGrid : MonoBehaviour {
	public float cellHeight = 200f;
	public bool repositionNow;

	public void Update () {
		if (!repositionNow) return;
		repositionNow = false;
		int i = 0;
		foreach (Transform child in transform) {
			if (child.gameObject.activeSelf) child.localPosition = new Vector3(0, -cellHeight * i++, child.localPosition.z);
		}
	}
}

// Moves its object's local position toward target a little each frame, then turns itself off.
public class SpringPanel : MonoBehaviour {
	const float strength = 10f;
	public Vector3 target;

	public void Update () {
		Vector3 pos = transform.localPosition;
		pos = pos + (target - pos) * (1f - (float)System.Math.Exp(-strength * Time.deltaTime));
		if (Vector3.Distance(pos, target) < 0.5f) {
			pos = target;
			enabled = false;
		}
		transform.localPosition = pos;
	}
}

// A click sends functionName to target (else to its own object) with the button's GameObject.
public class UIButtonMessage : MonoBehaviour {
	public GameObject target;
	public string functionName;

	public void OnClick () {
		if (!enabled || string.IsNullOrEmpty(functionName)) return;
		(target != null ? target : gameObject).SendMessage(functionName, gameObject, SendMessageOptions.DontRequireReceiver);
	}
}

public static class NGUITools {
	public static GameObject AddChild (GameObject parent, GameObject prefab) {
		GameObject go = Object.Instantiate(prefab) as GameObject;
		go.transform.parent = parent.transform;
		go.transform.localPosition = new Vector3(0, 0, 0);
		go.transform.localScale = new Vector3(1, 1, 1);
		return go;
	}
}
