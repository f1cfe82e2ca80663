using UnityEngine;

/// <summary>
/// The loading cover that Panel_Shop and MenuManager show over the menu while the store answers.
/// </summary>
public class Panel_Loading : MonoBehaviour
{
	void view()
	{
		transform.localPosition = new Vector3(0, 0, 0);
	}

	void hide()
	{
		transform.localPosition = new Vector3(-5000, 0, 0);
	}
}
