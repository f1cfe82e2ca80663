/*
 * Answers an invitation popup: okClick accepts through onInvite_1 if setInvite_1 was called,
 * otherwise through onInvite_2; noClick declines Vars.inviteId; both destroy the popup.
 */
using UnityEngine;

public class Panel_Invite : MonoBehaviour 
{
	int num;
	
	void setInvite_1()
	{
		num = 1;
	}
	
	void okClick()
	{	
		if (num == 1)
		{
			GPGS.Instance.onInvite_1();
		}
		else
		{
			GPGS.Instance.onInvite_2();
		}
		
		Destroy(gameObject);
	}
	
	void noClick()
	{
		GooglePlayRTM.instance.DeclineInvitation (Vars.inviteId);
		Destroy (gameObject);
	}
}
