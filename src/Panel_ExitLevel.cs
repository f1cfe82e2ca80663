/*
 * Applies the font manager's font to its labels and sets the first one to the text stored under
 * exitLevelScript.
 */
using UnityEngine;

public class Panel_ExitLevel : MonoBehaviour 
{
	public UILabel[] labels;
	
	void Start () 
	{
		if (Vars.fontManager != null)
		{
			Vars.fontManager.getFont (labels);
		}
		
		if (Vars.fontManager != null)
		{
			labels[0].text = Vars.fontManager.rang["exitLevelScript"];
		}
	}
}
