// Stand-in for the Google Play sign-in: connect signs in a local player at once.
using System;
using UnityEngine;

public enum GPConnectionState { STATE_DISCONNECTED, STATE_CONNECTED }

public class GooglePlayConnection : SA_Singleton<GooglePlayConnection>
{
	public static GPConnectionState state = GPConnectionState.STATE_DISCONNECTED;

	/// <summary>Signs in this machine's user; the id ends in six digits, as the game's icon code expects.</summary>
	public void connect()
	{
		if (state == GPConnectionState.STATE_CONNECTED) return;
		string name = Environment.UserName;
		uint hash = 17;
		foreach (char c in name) hash = unchecked(hash * 31 + c);
		GooglePlayManager.instance.player = new GooglePlayerTemplate { playerId = "local" + (hash % 1000000).ToString("D6"), name = name };
		state = GPConnectionState.STATE_CONNECTED;
		Debug.Log("Google Play stand-in: signed in " + name);
		dispatch("player_connected");
		dispatch("connection_result_received", state);
	}
}
