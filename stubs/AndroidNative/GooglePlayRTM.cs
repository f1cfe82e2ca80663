// Stand-in for Google Play real-time multiplayer: the opponent and the server side are played through the Remote… calls.
using System;
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public enum GP_RTM_RoomStatus { ROOM_STATUS_INVITING, ROOM_STATUS_AUTO_MATCHING, ROOM_STATUS_CONNECTING, ROOM_STATUS_ACTIVE, ROOM_STATUS_DELETED }

public enum GP_RTM_PackageType { RELIABLE }

public enum GP_GamesStatusCodes { STATUS_OK }

public class GP_Participant
{
	public string playerId;
	public string DisplayName;
}

public class GP_RTM_Room
{
	public GP_RTM_RoomStatus status = GP_RTM_RoomStatus.ROOM_STATUS_DELETED;
	public List<GP_Participant> participants = new List<GP_Participant>();
}

public class GP_RTM_Network_Package
{
	public byte[] buffer;
}

public class GP_RTM_Result { }

public class GP_Invite
{
	public string Id;
	public string fromName;
}

public class GooglePlayRTM : SA_Singleton<GooglePlayRTM>
{
	public static event Action<GP_RTM_Result> ActionLeftRoom = delegate { };
	public static event Action<GP_GamesStatusCodes> ActionRoomCreated = delegate { };
	public static event Action<GP_RTM_Network_Package> ActionDataRecieved = delegate { };
	public static event Action<GP_RTM_Room> ActionRoomUpdated = delegate { };
	public static event Action<string[]> ActionPeerLeft = delegate { };
	public static event Action<string[]> ActionPeersDisconnected = delegate { };
	public static event Action<GP_Invite> ActionInvitationReceived = delegate { };

	const string opponentId = "opponent";

	public GP_RTM_Room currentRoom = new GP_RTM_Room();
	/// <summary>What the local side sent with SendDataToAll, as UTF-8 text.</summary>
	public List<string> sent = new List<string>();
	/// <summary>The room and invitation requests made, e.g. "FindMatch 1 1", "AcceptInvitation ID".</summary>
	public List<string> calls = new List<string>();
	List<GP_Invite> invitations = new List<GP_Invite>();
	string opponentName;

	public void FindMatch(int minPlayers, int maxPlayers)
	{
		newRoom("FindMatch " + minPlayers + " " + maxPlayers, GP_RTM_RoomStatus.ROOM_STATUS_AUTO_MATCHING, "Opponent");
	}

	public void OpenInvitationBoxUI(int minPlayers, int maxPlayers)
	{
		newRoom("OpenInvitationBoxUI " + minPlayers + " " + maxPlayers, GP_RTM_RoomStatus.ROOM_STATUS_INVITING, "Opponent");
	}

	public void OpenInvitationInBoxUI()
	{
		calls.Add("OpenInvitationInBoxUI");
	}

	public void AcceptInvitation(string inviteId)
	{
		GP_Invite invite = invitations.Find(i => i.Id == inviteId);
		invitations.Remove(invite);
		newRoom("AcceptInvitation " + inviteId, GP_RTM_RoomStatus.ROOM_STATUS_CONNECTING, invite != null ? invite.fromName : "Opponent");
	}

	public void DeclineInvitation(string inviteId)
	{
		invitations.RemoveAll(i => i.Id == inviteId);
		calls.Add("DeclineInvitation " + inviteId);
	}

	public void SendDataToAll(byte[] data, GP_RTM_PackageType type)
	{
		// This only records the payload as text, so bytes that are not valid UTF-8 come back as
		// replacement characters. Nothing reaches the opponent, whereas Google Play delivers the
		// bytes to the other participants.
		sent.Add(Encoding.UTF8.GetString(data));
	}

	public void LeaveRoom()
	{
		calls.Add("LeaveRoom");
		currentRoom = new GP_RTM_Room();
		// ActionLeftRoom fires at once, inside LeaveRoom. Google Play reports leaving a room
		// later, through its callback.
		ActionLeftRoom(new GP_RTM_Result());
	}

	void newRoom(string call, GP_RTM_RoomStatus status, string opponent)
	{
		calls.Add(call);
		Debug.Log("Google Play RTM stand-in: " + call);
		currentRoom = new GP_RTM_Room { status = status };
		opponentName = opponent;
		ActionRoomCreated(GP_GamesStatusCodes.STATUS_OK);
	}

	/// <summary>Server side: the room moves to a status; from connecting on it holds this player and the opponent.</summary>
	public void RemoteRoomStatus(GP_RTM_RoomStatus status)
	{
		currentRoom.status = status;
		if (currentRoom.participants.Count == 0 && (status == GP_RTM_RoomStatus.ROOM_STATUS_CONNECTING || status == GP_RTM_RoomStatus.ROOM_STATUS_ACTIVE))
		{
			GooglePlayerTemplate me = GooglePlayManager.instance.player;
			if (me != null) currentRoom.participants.Add(new GP_Participant { playerId = me.playerId, DisplayName = me.name });
			currentRoom.participants.Add(new GP_Participant { playerId = opponentId, DisplayName = opponentName });
		}
		ActionRoomUpdated(currentRoom);
	}

	/// <summary>Server side: the opponent sends text, delivered as UTF-8 bytes.</summary>
	public void RemoteSend(string text)
	{
		ActionDataRecieved(new GP_RTM_Network_Package { buffer = Encoding.UTF8.GetBytes(text) });
	}

	public void RemotePeerLeft() { ActionPeerLeft(new string[] { opponentId }); }

	public void RemotePeersDisconnected() { ActionPeersDisconnected(new string[] { opponentId }); }

	/// <summary>Server side: an invitation from another player arrives.</summary>
	public void RemoteInvite(string inviteId, string fromName)
	{
		GP_Invite invite = new GP_Invite { Id = inviteId, fromName = fromName };
		invitations.Add(invite);
		ActionInvitationReceived(invite);
	}
}
