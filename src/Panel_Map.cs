/*
 * Map panel that resizes and repositions its assigned objects through the menu manager on Start,
 * and calls panelUp after its down motion.
 */
using UnityEngine;

public class Panel_Map : MonoBehaviour 
{
	public MenuManager manager;
	
	public GameObject[] resize;
	public GameObject[] repos;
	
	void Start () 
	{
		manager.resize (resize);
		manager.repos (repos);
	}
	
	void Update () 
	{
		
	}

	void downMotionEnd()
	{
		manager.panelUp();
	}
}
