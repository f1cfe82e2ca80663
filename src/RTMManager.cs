/*
 * Connects Google Play real-time multiplayer to the battle screen. Start subscribes the handlers
 * to the connection and room events, and OnDestroy removes the same set so no destroyed object
 * stays on the static events. Room updates drive matching, connecting and the first data exchange
 * in battlePanel. Incoming messages are UTF-8 text and are routed to battlePanel by keyword, and
 * sendMessage sends text to every peer the same way.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnionAssets.FLE;

public class RTMManager : MonoBehaviour {

	public BattleManager battlePanel;
	private string inviteId;
	/// <summary>
	/// True while the room is active, so sendMyData runs once per activation.
	/// </summary>
	private bool isActive;
	public bool isFindMatch = false;
	void Start () {
		SA_Singleton<GooglePlayConnection>.instance.addEventListener ("player_connected", OnPlayerConnected);
		SA_Singleton<GooglePlayConnection>.instance.addEventListener ("player_disconnected", OnPlayerDisconnected);
		SA_Singleton<GooglePlayConnection>.instance.addEventListener ("connection_result_received", OnConnectionResult);
		GooglePlayRTM.ActionLeftRoom += OnRoomLeft;
		GooglePlayRTM.ActionRoomCreated += OnRoomCreated;
		GooglePlayRTM.ActionDataRecieved += OnGCDataReceived;
		GooglePlayRTM.ActionRoomUpdated += OnRoomUpdate;

		GooglePlayRTM.ActionPeerLeft += OnPeerLeft;
		GooglePlayRTM.ActionPeersDisconnected += OnPeersDisconnected;

	}
	void OnDestroy () {
		SA_Singleton<GooglePlayConnection>.instance.removeEventListener ("player_connected", OnPlayerConnected);
		SA_Singleton<GooglePlayConnection>.instance.removeEventListener ("player_disconnected", OnPlayerDisconnected);
		SA_Singleton<GooglePlayConnection>.instance.removeEventListener ("connection_result_received", OnConnectionResult);
		GooglePlayRTM.ActionLeftRoom -= OnRoomLeft;
		GooglePlayRTM.ActionRoomCreated -= OnRoomCreated;
		GooglePlayRTM.ActionDataRecieved -= OnGCDataReceived;
		GooglePlayRTM.ActionRoomUpdated -= OnRoomUpdate;
		GooglePlayRTM.ActionPeerLeft -= OnPeerLeft;
		GooglePlayRTM.ActionPeersDisconnected -= OnPeersDisconnected;
	}

	void OnPlayerConnected() {

	}	
	
	void OnPlayerDisconnected() {
		
	}
	
	void OnConnectionResult(CEvent e) {
		
	}

	void OnInvite(GP_Invite invite) {
		Debug.Log ("----------------------------------------------------------");
		Debug.Log ("----------------------------------------------------------");
		Debug.Log ("----------------------------------------------------------");
		Debug.Log ("----------------------------------------------------------");
		Debug.Log ("----------------------------------------------------------");
		Debug.Log ("OnInvite");
		// Stored for OnInvDialogComplete, which accepts this invitation if the player chooses to
		// play.
		this.inviteId = invite.Id;
		
		AndroidDialog dialog = AndroidDialog.Create ("초대", "친구로부터 초대를 받았습니다.", "게임하기", "Open Inbox");
		dialog.OnComplete += OnInvDialogComplete;
	}
	
	void OnInvDialogComplete(AndroidDialogResult result) {
		switch(result) {
		case AndroidDialogResult.YES:
			// YES accepts the stored invite and NO opens the inbox; any other result does nothing.
			SA_Singleton<GooglePlayRTM>.instance.AcceptInvitation (inviteId);
			break;
		case AndroidDialogResult.NO:
			SA_Singleton<GooglePlayRTM>.instance.OpenInvitationInBoxUI();
			break;
		}
	}

void OnRoomLeft(GP_RTM_Result package) {
		
	}

	void OnRoomCreated(GP_GamesStatusCodes code) {

	}

	void OnPeerLeft(string[] ids){

		// A departure only counts while a match is running; during matching it is ignored.
		if( SA_Singleton<GooglePlayRTM>.instance.currentRoom.status == GP_RTM_RoomStatus.ROOM_STATUS_ACTIVE ){
			battlePanel.peerLeft();
		}
	}

	void OnPeersDisconnected(string[] id){
		
		if( SA_Singleton<GooglePlayRTM>.instance.currentRoom.status == GP_RTM_RoomStatus.ROOM_STATUS_ACTIVE ){
			battlePanel.peersDisconnected();
		}
	}

	void OnRoomUpdate(GP_RTM_Room room) {
		
		if (room.status == GP_RTM_RoomStatus.ROOM_STATUS_ACTIVE) {

			// Repeated active updates are ignored, so battlePanel gets this player's data only
			// once.
			if( isActive ) return;

			battlePanel.sendMyData();
			Debug.Log("active");
			isFindMatch = false;
			foreach (GP_Participant p in room.participants)
			{
				Debug.Log("player DisplayName : " + p.DisplayName);	
				Debug.Log("player    id       : " + p.playerId);
			}
			
			isActive = true;
		}
		else {
			// A status of 0 is handled the same as auto-matching.
			if( room.status == GP_RTM_RoomStatus.ROOM_STATUS_AUTO_MATCHING || room.status == 0){
				Debug.Log("findMatch");
				isFindMatch = true;
				battlePanel.findMatch();
			}
			// Any status other than active clears isActive, so the next activation sends the data
			// again.
			isActive = false;
			if( room.status == GP_RTM_RoomStatus.ROOM_STATUS_CONNECTING){
				battlePanel.connecting();
				Debug.Log("connecting");
			}
		}
	}



	public void sendMessage( string str ){
		SendData (str);
	}

	void SendData(string str ) {
		System.Text.UTF8Encoding textConverter = new System.Text.UTF8Encoding();
		
		byte[] data = textConverter.GetBytes(str);
		
		// Sent as reliable packets to every participant.
		SA_Singleton<GooglePlayRTM>.instance.SendDataToAll(data, GP_RTM_PackageType.RELIABLE);
	}
	
	void OnGCDataReceived(GP_RTM_Network_Package package) {
		System.Text.UTF8Encoding textConverter = new System.Text.UTF8Encoding();
		string data = textConverter.GetString(package.buffer);
		Debug.Log("DataReceived!!  data:" + data + " sender:" + name);

		// Messages that arrive outside an active room are dropped after logging.
		if( SA_Singleton<GooglePlayRTM>.instance.currentRoom.status != GP_RTM_RoomStatus.ROOM_STATUS_ACTIVE ) return;

		// Keywords are matched by substring in this order, so a message holding several is handled
		// by the first. For STAGE and PARKBUBBLE, the text after the first '=' and before any
		// second one is passed on: "STAGE=12" calls startPlay("12").
		if( data.Contains("STAGE")){
			string[] buff_stage = data.Split('=');
			if( buff_stage.Length > 1 ){
				battlePanel.startPlay(buff_stage[1]);
			}
		}else if( data.Contains("GAMEEND")){
			battlePanel.loseCallback(true);
		}else if( data.Contains("GAMELOSE")){
			battlePanel.winCallback(true);
		}else if( data.Contains("PARKBUBBLE")){
			string[] buff_p = data.Split('=');
			if( buff_p.Length > 1 ){
				battlePanel.guestMatch(buff_p[1]);
			}
		}else if( data.Contains("REMATCH")){
			battlePanel.requestRevenge();
		}
		
	}

	// Update is called once per frame
	void Update () {
		
	}
}
