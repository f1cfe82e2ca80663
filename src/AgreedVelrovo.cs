/*
 * Sends players whose country code contains KR to an Android agreement popup and sends everyone
 * else straight to the Title scene. On the KR path, Title loads only after agreedPersonSuccess and
 * agreedUseSuccess have both set their flags, in either order.
 */
using UnityEngine;
using System.Collections;
using System;

public class AgreedVelrovo : MonoBehaviour
{
	
	private AndroidJavaObject _agreejavaObject;
	
	// Use this for initialization
	void Start () 
	{
		Singleton<GPGS>.Instance.init();
	}

	private void setCountry()
	{	
		// The check is upper-cased and matches anywhere in the code, so "kr" and any longer code
		// containing KR both take the popup path.
		if (Vars.countryCode.ToUpper().Contains("KR"))
		{			
			callAgreePopup();
		} 
		else 
		{
			nextScene ();
		}
	}
	
	public void callAgreePopup()
	{
		_agreejavaObject = new AndroidJavaObject("com.velrovo.agreed.Agree");
		try{		
			_agreejavaObject.Call("callAgree");
			
		} catch (AndroidJavaException em) {
            Debug.Log(em.ToString());
        }
	}
	
	[SerializeField]
	bool isLoadMoregames = false;
	
	bool agreedPerson;
	bool agreedUse;
	
	void agreedPersonSuccess(string agree)
	{
		agreedPerson = true;
		if(agreedPerson == true && agreedUse == true)
		{
			if(isLoadMoregames == true)
			{
				// When isLoadMoregames is ticked in the Inspector, Title loads three seconds later
				// instead of at once.
				StartCoroutine(nextSceneAfterMoregameLoad());
			} 
			else 
			{
				nextScene ();
			}
		}		
	}
	
	void agreedUseSuccess(string agree)
	{
		agreedUse = true;
		if(agreedPerson == true && agreedUse == true)
		{
			if(isLoadMoregames == true)
			{
				StartCoroutine(nextSceneAfterMoregameLoad());
			} 
			else 
			{
				nextScene ();
			}
		}
	}
	
	IEnumerator nextSceneAfterMoregameLoad()
	{
		yield return new WaitForSeconds (3f);		
		nextScene();
	}
	
	private void nextScene ()
	{
		Application.LoadLevel ("Title");
	}
	
	private void quitApp()
	{
		Application.Quit();
	}

}
