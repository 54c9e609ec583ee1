using UnityEngine;

[System.Serializable]
public class PhotonTS : MonoBehaviour {
	
	[System.NonSerialized]
	public static string version = "1.0";
	
	public bool debug;
	
	private bool lockJoinRoomAfterGameStart = true; 
	
	[System.NonSerialized]
	public static PhotonPlayer[] gamePlayers;

	[System.NonSerialized]
	public static int myID;

	[System.NonSerialized]
	public static int maxPlayersPerRoom = 2;
	
	private string myRoomName = string.Empty;
		
	[System.NonSerialized]
	public static string myName = string.Empty;
	
	[System.NonSerialized]
	public static bool gameOverTrigger;
	
	private float waitPlayerTimer;
	
	private bool connectToOtherPlayer;
	
	[System.NonSerialized]
	public static int players;
	
	[System.NonSerialized]
	public static bool isMaster;
	
	[System.NonSerialized]
	public static bool gameStarted;
	
	[System.NonSerialized]
	public static bool numberOfPlayersChanged;
	
	[System.NonSerialized]
	public static bool newMasterDetected;
	
	[System.NonSerialized]
	public static bool waitOpponentTimeout = false;
	
	private string status;
	
	// Use this for initialization
	public void Start () {
		// This starts sized to maxPlayersPerRoom and is later replaced by
		// PhotonNetwork.playerList, whose length is the current player count.
		gamePlayers = new PhotonPlayer[maxPlayersPerRoom];
	}
	
	// Update is called once per frame
	public void Update () {
	  if(connectToOtherPlayer){
		// The wait uses real time, so Time.timeScale has no effect. A room created at 100 s sets
		// the timeout flag after 130 s if nobody joins.
		if(waitPlayerTimer + 30 < Time.realtimeSinceStartup){
			waitOpponentTimeout = true;
			connectToOtherPlayer = false;
		}
	  }
      
	}
	
	/// <summary>
	/// An empty roomname means a random room is joined once the lobby is reached. Otherwise a room
	/// with that name is created. The player name is set here, before the lobby callback runs.
	/// </summary>
	public void ConnectAndMakeRoom(string roomname){
		Log("ConnectAndMakeRoom",false);
		
		gameOverTrigger = false;
		myRoomName = roomname;
		// Connect to the photon master-server. We use the settings saved in PhotonServerSettings (a .asset file in this project)
        if(!PhotonNetwork.connected)PhotonNetwork.ConnectUsingSettings(version);
        // generate a name for this player, if none is assigned yet
        if (myName!=string.Empty) { PhotonNetwork.playerName = myName; }
        else{ PhotonNetwork.playerName = "Guest" + Random.Range(1000, 9999); }
       	
	}

    // to connect, we use the Photon Master Server. This code defines what hapens after this server was reached (and we identified as a user)
    public void OnJoinedLobby(){
        Log("Joined Lobby",true);
        if(myRoomName == string.Empty){// if a room name is not specificly set, it means that the player want to connect to a random oppponent
        	
        	PhotonNetwork.JoinRandomRoom();// join a random room
        }else{// if a room name is set, it means that the player is going to play with a friend and will make a private room
        	// this player will make a room with the specified name, an will set it to visible = true and open = true and using the specified number of player
        	PhotonNetwork.CreateRoom(myRoomName, true, true, maxPlayersPerRoom); 
        }
    }
    
    public void OnLeftLobby(){
    	waitOpponentTimeout = false;
        Log("Left Lobby",true);
    }
    
   	public void OnReceivedRoomList() {
		Log("Received Room list",false);
	}
	
	public void OnReceivedRoomListUpdate() {
		Log("Received Room list Update",false);
	}
	
	public void OnCreatedRoom() {
		waitPlayerTimer = Time.realtimeSinceStartup;
		connectToOtherPlayer = true;
        Log("Created Room",false);
    }

    public void OnLeftRoom() {
    	waitOpponentTimeout = false;
        Log("You left the Room",false);
    }

    public void OnJoinedRoom() {
        Log("Joined Room",true);
		initNewPlayer();
    }
	
	public void OnPhotonRandomJoinFailed(){ 
        Log("Failed to join random room, Creating a new room",true);
        PhotonNetwork.CreateRoom(null, true, true, maxPlayersPerRoom);
	}
	
	public void OnPhotonCreateRoomFailed() {
        Log("CreateRoom Failed",true);
    }
    
    public void OnPhotonJoinRoomFailed() {
        Log("JoinRoom Failed",true);
    }
    
    public void OnMasterClientSwitched(PhotonPlayer newMasterClient) {
        Log(string.Format("MasterClient switched to: {0} with ID={1}", newMasterClient.name, newMasterClient.ID),false);
        
        isMaster = false;// set to false, so that we can correctly evaluate next statement
		// myID is assigned in startGame, so before a game starts this compares against the
		// previous value.
		if(newMasterClient.ID == myID) isMaster = true; 
		// RPC_TurnBased_Controller.Update consumes this flag once the game has started.
		newMasterDetected = true;
    }
    
    public void OnDisconnectedFromPhoton() {
        Log("Disconnected from Photon server",true);
        disconnectFromGame();
    }

    public void OnConnectionFail() {
        Log("Connection Fail/Lost",true);
    }

    public void OnFailedToConnectToPhoton() {
        Log("Could not connect to server",false);
    }
		
	
	public void OnPhotonPlayerConnected(PhotonPlayer player){
		Log("Player " + player + " connected...",true);
		connectToOtherPlayer = false;
		// The list is reloaded from Photon rather than appended to, so the count and order match
		// the server's list.
		gamePlayers = PhotonNetwork.playerList;
		players = gamePlayers.Length;
		numberOfPlayersChanged = true;
		// The game starts exactly when the count reaches maxPlayersPerRoom. The gameStarted check
		// stops a repeat call from restarting it.
		if(players == maxPlayersPerRoom && gameStarted == false) startGame();
	}
	
	public void OnPhotonPlayerDisconnected(PhotonPlayer player){
		Log("Player " + player + " Disconnected !!",true);
		gamePlayers = PhotonNetwork.playerList;
		players = gamePlayers.Length;
		// With one player left the match ends. The disconnect later triggers
		// OnDisconnectedFromPhoton, which calls disconnectFromGame.
		if(players == 1){// opponent left the game
			PhotonNetwork.Disconnect();
			gameOverTrigger = true;
		}else{
			numberOfPlayersChanged = true;
		}
	}
	
	public void disconnectFromGame(){
		Debug.Log ("PhotonTS: PhotonDisconnectFromGame");
		gameStarted = false;
		isMaster = false;
		players = 0;
		waitOpponentTimeout = false;
		// SendMessage calls PhotonDisconnectFromGame on every component of this GameObject. This
		// is how RPC_TurnBased_Controller re-initialises.
		SendMessage ("PhotonDisconnectFromGame");
	}
	
	public void initNewPlayer(){
		// Master status is read at join time. Later changes arrive through OnMasterClientSwitched.
		if (PhotonNetwork.isMasterClient){
			isMaster = true;
			Log("I Master",true);
		}else isMaster = false;
		gamePlayers = PhotonNetwork.playerList;
		players = gamePlayers.Length;
		if(players == maxPlayersPerRoom && gameStarted == false) startGame();
	}
	
	public void startGame(){
		if(gameStarted == false){
			status = "Players: ";
			// players and gamePlayers are set together from playerList, so x stays within the
			// array.
			for(int x = 0; x < players; x++){
				// determine the ID of this player
				if (gamePlayers[x].isLocal){
					myID = gamePlayers[x].ID;
					Log("myID="+gamePlayers[x].ID,true);
				}
				Log(gamePlayers[x].ID+"-"+gamePlayers[x].name+" - isMaster="+gamePlayers[x].isMasterClient+" - isLocal="+gamePlayers[x].isLocal,true);
			}
			gameStarted = true;
			numberOfPlayersChanged = false;
			newMasterDetected = false;
		}
		// This runs even when the game had already started, so each call closes the room again. A
		// closed room takes no new joins.
		if(lockJoinRoomAfterGameStart){
			PhotonNetwork.room.open = false; //close the match...no one can join
			Debug.Log("Room is now locked for additional Players");
		}
	}
	
	public void getGameList(){
		// here you can access a list of current games
		// this could be exploited to build a menu showing a list of playable games
	    foreach(RoomInfo game in PhotonNetwork.GetRoomList()){
	    	Log("GameName: "+ game.name + ", Users: "+game.playerCount+"/"+game.maxPlayers,false);
	    }
	}
	
	public void Log(string txt,bool addStatusText){
		if(debug){
			Debug.Log(txt);
			// Text builds up only while debug is on. After startGame it starts from "Players: ".
			if(addStatusText == true) status = status+", "+txt;
		}
	}
    

}
