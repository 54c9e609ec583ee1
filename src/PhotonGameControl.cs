/*
 * Connects to Photon, joins a random room or creates a two-player room when none exists, and
 * passes string command/message pairs between the players through the "gameMessage" RPC. Callbacks
 * drive the flow: connectToOnlineGame starts the connection, OnConnectedToMaster tries a random
 * room, and failure creates one. The room creator starts a 30-second wait that Update turns into
 * waitOpponentTimeout. A joining non-master client sends its ranking to the master, whose
 * gameMessage stores it and starts the game. Static fields share the player list, timeout flag and
 * staged outgoing message with other code.
 */
using System;
using UnityEngine;

[Serializable]
public class PhotonGameControl : UnityEngine.MonoBehaviour {
	public bool debug;
	
	PhotonView photonView;

	[NonSerialized]
	public static PhotonPlayer[] gamePlayers;

	float waitPlayerTimer;
	bool connectToOtherPlayer=false;
	[NonSerialized]
	public static bool waitOpponentTimeout;
	
	[NonSerialized]
	public static string commandOut;
	[NonSerialized]
	public static string messageOut;

	[NonSerialized]
	public static string version = "1.0";

	public virtual void  Start () {
		PhotonNetwork.autoJoinLobby = false;
		// Cached here for the RPC senders, so sendMessage and sendMessageMaster only work after
		// Start has run.
		photonView = PhotonView.Get(this);
	}
	
	public virtual void  Update () {
		if(connectToOtherPlayer) {
			// Raises the timeout flag once, 30 real-time seconds after this client created the
			// room, unless an opponent has joined; clearing connectToOtherPlayer stops it firing again.
			if(waitPlayerTimer+30 < Time.realtimeSinceStartup) {
				PhotonGameControl.waitOpponentTimeout = true;				
				connectToOtherPlayer=false;
			}	
		}
	}
	
	public virtual void  connectToOnlineGame(string playerName) {
		if(!PhotonNetwork.connected)
			PhotonNetwork.ConnectUsingSettings(version);
		
		// An empty name becomes "Guest" plus a number from 0 to 9999, for example "Guest4821".
		if(playerName == string.Empty)
			playerName = "Guest"+UnityEngine.Random.Range(0, 10000);
		Debug.Log("Photon_Name="+playerName);
		
		PhotonNetwork.playerName=playerName;	
	}

	public virtual void  OnJoinedLobby () {
		Log("Joined Lobby", true);
	}

	public virtual void  OnConnectedToMaster () {
		Log("Connected to Master server", true);
		PhotonNetwork.JoinRandomRoom();

	}

	public virtual void  OnJoinedRoom () {
		Log("Joined Room", true);
		// A snapshot of the player list; it is refreshed when a player connects but not when one
		// leaves.
		PhotonGameControl.gamePlayers = PhotonNetwork.playerList;	
		// Only the client that joined an existing room sends its ranking; the master's gameMessage
		// handler then starts the game.
		if(!PhotonNetwork.isMasterClient)	
			sendMessageMaster("ranking", string.Empty+MathGame.myAvgRanking);
	}

	public virtual void  OnPhotonRandomJoinFailed () {
		Log("Failed to join random room, Creating a new room", true);
		// Unnamed room capped at two players, so the first client waits here for one opponent.
		PhotonNetwork.CreateRoom(null,true,true,2);
	}

	public virtual void  OnPhotonCreateRoomFailed () {
		Log("CreateRoom Failed", true);
	}

	public virtual void  OnCreatedRoom () {
		// Start of the opponent wait that Update checks.
		waitPlayerTimer = Time.realtimeSinceStartup;
		connectToOtherPlayer=true;
		Log("Created Room", true);
	}

	public virtual void  OnDisconnectedFromPhoton () {
		Log("Disconnected from Photon server", true);
	}

	public virtual void  OnPhotonPlayerConnected (PhotonPlayer player) {
		Log("Player " + player + " connected...", true);
		// An arriving opponent cancels the pending timeout.
		connectToOtherPlayer=false;
		PhotonGameControl.gamePlayers = PhotonNetwork.playerList;
	}

	public virtual void  OnPhotonPlayerDisconnected (PhotonPlayer player) {
		Log("Player " + player + " Disconnected !!", true);
	}

	public virtual void  sendStoredMessage () {
		sendMessage(PhotonGameControl.commandOut, PhotonGameControl.messageOut);
		// Cleared after sending so the same staged pair is not sent twice.
		PhotonGameControl.commandOut=string.Empty;
		PhotonGameControl.messageOut=string.Empty;
	}

	public virtual void  sendMessage (string command, string message) {
		photonView.RPC("gameMessage", PhotonTargets.Others, command, message);
	}

	public virtual void  sendMessageMaster (string command, string message) {
		photonView.RPC("gameMessage", PhotonTargets.MasterClient, command, message);
	}

	[RPC()]
	public virtual void  gameMessage (string command, string message, PhotonMessageInfo info) {
		Debug.Log("Received RPC: command="+command+" , message="+message);
		if(command =="startgame") 	GameObject.Find("MathGame").SendMessage("startGameFromMaster", message );
		if(command =="ranking") {
			MathGame.opponentRanking = UnityScript.Lang.UnityBuiltins.parseFloat(message);
			GameObject.Find("MathGame").SendMessage("startGame");
		}
		if(command =="gameover") 	GameObject.Find("MathGame").SendMessage("setOpponentResults", message );
	}
	
	public virtual void  Log (string txt, bool addStatusText) {
		if(debug) Debug.Log(txt);
	}	
}
