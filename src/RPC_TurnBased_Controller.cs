using UnityEngine;

[System.Serializable]
public class RPC_TurnBased_Controller : MonoBehaviour {
	
	[System.NonSerialized]
	public static string gameCommandIn=string.Empty; // save the current commands(s) used in the game in this var
	[System.NonSerialized]
	public static string gameMessageIn=string.Empty; // save the current message data in this var
	
	[System.NonSerialized]
	public static string gameCommandOut=string.Empty; // send commands to other players through this var
	[System.NonSerialized]
	public static string gameMessageOut=string.Empty; // send message data through this var
	
	// vars for testing
	[System.NonSerialized]
	public static int testCounterSend=0;
	[System.NonSerialized]
	public static int testCounterConfirm=0;
	
	// vars to hold information for button text or other uses
	[System.NonSerialized]
	public static string btnText=string.Empty;

	[System.NonSerialized]
	public static string MasterCommand;
	[System.NonSerialized]
	public static string MasterMessage;
	[System.NonSerialized]
	public static bool MasterSendMessage;
	// need this var, because you can not have a buffered RPC call to MasterClient
	[System.NonSerialized]
	public static bool MasterBuffered;
	[System.NonSerialized]
	public static int lastMessageID;
	
	[System.NonSerialized]
	public static int toMasterSenderID;
	[System.NonSerialized]
	public static string toMasterCommand;
	[System.NonSerialized]
	public static string toMasterMessage;
	[System.NonSerialized]
	public static int toMasterConfirmID;
	[System.NonSerialized]
	public static bool receivedCommandToMaster=false;
	[System.NonSerialized]
	public static bool[] receivedLastMSG;
	
	private bool waitReceivedMSGConfirm;
	private int resendCount;
	
	[System.NonSerialized]
	public static string msgLock; // this was introduced to avoid simultanteously reading/writing same variable
	
	[System.NonSerialized]
	public static int[] lastClientConfirmID;
	
	[System.NonSerialized]
	public static string unconfirmedCommand;
	
	[System.NonSerialized]
	public static string unconfirmedMessage;
	
	[System.NonSerialized]
	public static int myConfirmID;
	
	private bool onMasterChangeWhoTurnCheck;
	private float onMasterChangeWhoTurnCheckTimer;

	[System.NonSerialized]
	public static float waitForConfirmationTimer=0;

	private PhotonView photonView;
	
	// vars used to control the turns
	[System.NonSerialized]
	public static int curPlayerTurn;
    [System.NonSerialized]
	public static bool myTurn;
	private string gamePlayersString; // this string will contain the ID of each player
	private bool startedGameInitDone=false;// this var is used to make sure that startGameInit is run once
	private string turnOrder; // we will first make a turnOrder which made it easier to give out each players turn
	
	// vars for testing
	private int stringOKCounter;
	
	private int turnCounter=0;
	[System.NonSerialized]
	public static float turnCounterTime;
	private bool doTest=false;
	
	// Use this for initialization
	public void Start () {
		init();
		// init has just added 10, so this puts the first game back at 0. The +10 only takes effect
		// on later init calls from PhotonDisconnectFromGame.
		lastMessageID = 0;// set the lastMessageID to 0 meaning that next message will be 1
      
      // turn related stuff
      curPlayerTurn = -1;// this var will define the player who is going to play
      myTurn = false;// need a var to know that I can play
		photonView = PhotonView.Get(this);
      gamePlayersString = string.Empty;// clear string
	}
 
	
	public void init(){
		// Indexes into these arrays are positions in PhotonTS.gamePlayers, as returned by
		// getPlayerDataPosInArray.
		receivedLastMSG = new bool[PhotonTS.maxPlayersPerRoom];
		lastClientConfirmID = new int[PhotonTS.maxPlayersPerRoom];
		resetMasterMessageVars();
		resetClientMessageVars();
		for(int x = 0; x < PhotonTS.players; x++) lastClientConfirmID[x] = 0;
		startedGameInitDone = false;// need to know when the game has been initiated
		
		// init the important var holding info about what is going on in the game
		gameCommandIn = string.Empty;
		gameMessageIn= string.Empty;
	
		gameCommandOut = string.Empty;
		gameMessageOut = string.Empty;
		
		// GameMessage accepts only IDs greater than lastMessageID. For example, 57 becomes 67.
		lastMessageID += 10;// always make sure we are ahead by 10 to prevent some of the rare situations where a player was dragged with by remainding lastMessageID and from there anything that was send was discarded
	}
	
	public void resetMasterMessageVars(){
		for(int x = 0; x < PhotonTS.players; x++) receivedLastMSG[x] = false;
		waitForConfirmationTimer = 0;
		waitReceivedMSGConfirm = false;
		resendCount = 0;
		MasterSendMessage = false;
		// Clearing msgLock drops any reply that is still pending.
		msgLock = string.Empty;		
	}
	
	public void resetClientMessageVars(){
		waitForConfirmationTimer = 0;
		unconfirmedCommand = string.Empty;
		unconfirmedMessage = string.Empty;
		// A value of 0 means nothing awaits confirmation. The resend in Update runs only while
		// this is non-zero.
		myConfirmID = 0;
	}
	
	public void PhotonDisconnectFromGame(){
		Debug.Log ("RPC: PhotonDisconnectFromGame");
		init();// re-init our local vars
		
	}
	
	public void startGameInit () {
		startedGameInitDone = true;
		// this code is only called once via Update
       
		Debug.Log ("(startGameInit) PhotonTS.isMaster=" + PhotonTS.isMaster + "PhotonTS.myID=" + PhotonTS.myID);
		// first determin the turnOrder between the players
		// we need to send this message to all players...including this player, so variables get set correctly
		if(PhotonTS.isMaster){
			makeTurnOrder();
			// curPlayerTurn is set locally because the TURNORDER broadcast goes to the other
			// players only.
			curPlayerTurn = PhotonTS.myID; // make sure the first players turn is set, so we start with master
			MasterCommand = "TURNORDER";
			// doGameActions takes the number before ':' as the current turn, and that number is
			// the master here.
			MasterMessage = turnOrder;
			MasterSendMessage = true;
			myTurn = true;
		}
		makePlayerListString();
		// playerNumberChanged parses gamePlayersString, so makePlayerListString has to run first.
		playerNumberChanged();// call this only once after a game is loaded (so now) and whenever a player joins or leaves the room (via playerNumberChanged)
		
	}
	
	public void makePlayerListString(){
		// first the number of players in the game
		// then all the IDs
		gamePlayersString = PhotonTS.gamePlayers.Length + ":";
		
		for(int x = 0; x < PhotonTS.gamePlayers.Length; x++){
			if(x>0) gamePlayersString = gamePlayersString + ",";
			gamePlayersString = gamePlayersString + PhotonTS.gamePlayers[x].ID;
		}
		Debug.Log("gamePlayersString="+gamePlayersString);
		Debug.Log ("(gamePlayersString) PhotonTS.isMaster=" + PhotonTS.isMaster + "PhotonTS.myID=" + PhotonTS.myID);
	}

	
	// Update is called once per frame
	public void Update () {
		// startedGameInitDone is cleared only by init, so this runs once per game.
		if(PhotonTS.gameStarted && startedGameInitDone == false){
			startGameInit();// is only called once
		}
		
		if(PhotonTS.gameStarted && PhotonTS.numberOfPlayersChanged){
			playerNumberChanged();// make sure to set this in PhotonTS correctly
			PhotonTS.numberOfPlayersChanged = false;			
		}
		
		if(PhotonTS.gameStarted && PhotonTS.newMasterDetected) newMasterDetected();// make sure to set this in PhotonTS correctly
		
		// The client resends every 2.5 s, with no limit, until ConfirmFromMaster resets
		// myConfirmID.
		if(myConfirmID != 0){
			waitForConfirmationTimer += Time.deltaTime;
			if(waitForConfirmationTimer > 2.5f){// send Command again
				waitForConfirmationTimer = 0;
				if(unconfirmedCommand != string.Empty){
					Debug.Log("Retry send to Master, Command="+unconfirmedCommand+" Message="+unconfirmedMessage+" ID="+myConfirmID);
					sendGameMessageToMaster(unconfirmedCommand, unconfirmedMessage);// resend non-confirmed message
				}else{
					Debug.LogError("This should not happen (empty command)!! Retry send to Master, Command="+unconfirmedCommand+" Message="+unconfirmedMessage+" ID="+myConfirmID);
				}
			}
		}
		
		
		
		if(waitReceivedMSGConfirm){
			waitForConfirmationTimer += Time.deltaTime;
			// After 1.5 s without every receipt, the master resends with the same ID, up to 3
			// times. Clients that already have it skip the action but still send a receipt. The
			// fourth timeout gives up and clears the state.
			if(waitForConfirmationTimer > 1.5f){// need to resend, since not all have been confirmed
				if(resendCount < 3){// error handling...to make sure that we are not caught here before we should be (like if one player goes disconnect)
					resendCount++;
					waitForConfirmationTimer = 0;
					Debug.LogWarning("Retry attempt " + resendCount + ", MasterCommand="+MasterCommand+", MasterMessage="+MasterMessage+", lastMessageID="+lastMessageID);
					sendGameMessage(true);
				}else{
					resetMasterMessageVars();
					Debug.LogWarning("MaxRetry Failed(ts)");
				}
			}
		}//done with resend
		
		// Replies go out from Update rather than from inside the RPC handler. While a reply is
		// pending, queued master work waits one frame.
		if(msgLock != string.Empty){
			if(msgLock == "ReceiptGameMessage"){
				photonView.RPC("ReceiptGameMessage", PhotonTargets.MasterClient, lastMessageID, PhotonTS.myID);
			}else if(msgLock == "ConfirmFromMaster"){
				photonView.RPC("ConfirmFromMaster", PhotonTargets.Others, toMasterConfirmID);
			}else if(msgLock == "resetMasterMessageVars") resetMasterMessageVars();		
			msgLock = string.Empty;
		}else{
			// A client command is handled only when no broadcast awaits receipts, because handling
			// it may queue a new broadcast.
			if(waitReceivedMSGConfirm == false && receivedCommandToMaster == true && PhotonTS.isMaster == true){
				receivedCommandToMaster = false;
				doReceivedMasterCommand();
			}
		
			if(waitReceivedMSGConfirm == false && MasterSendMessage == true && PhotonTS.isMaster == true){
				sendGameMessage();
			}
		}
		
		if(onMasterChangeWhoTurnCheck == true){
			onMasterChangeWhoTurnCheckTimer+=Time.deltaTime;
			if(onMasterChangeWhoTurnCheckTimer > 5.0f){
				onMasterChangeWhoTurnCheck = false;
				onMasterChangeWhoTurnCheckTimer = 0;
				// give the turn to the next player
				// we send it back to myself, so that we can use the "ordinary" turn giving system
				curPlayerTurn = nextPlayer(curPlayerTurn, string.Empty);
				// If no STILLMYTURN arrives within 5 s of a master change, the turn moves on from
				// curPlayerTurn.
				myTurn = curPlayerTurn == PhotonTS.myID;// the next player may be this master
				// only the client whose turn it is will eventualy do something.
			}
		}

		checkCommandOut();
		
	}
	
	public void checkCommandOut() {
		if(gameCommandOut != string.Empty){
			if(gameCommandOut == "TURNOVER"){
				myTurn = false;// I can no longer make a play
				if(PhotonTS.isMaster){
					// The master never receives its own GameMessage. nextPlayer queues the
					// broadcast to the others, and gameCommandIn is set directly for the master.
					curPlayerTurn = nextPlayer(PhotonTS.myID, gameMessageOut);// no need to send anything to Master, since I already am the Master
					gameCommandIn = "PLAYERTURN";
					gameMessageIn = string.Empty + curPlayerTurn;
				}else{
					sendGameMessageToMaster("TURNOVER", gameMessageOut);// send who's turn it is next to the Master
				}
			}else if(gameCommandOut == "CHAT"){
				sendChat(gameMessageOut);
			}else{
				if(PhotonTS.isMaster){
					MasterCommand = gameCommandOut;
					MasterMessage = gameMessageOut;
					MasterSendMessage = true;
				}else{
					sendGameMessageToMaster(gameCommandOut, gameMessageOut);
				}
			}
			gameCommandOut = string.Empty;
			gameMessageOut = string.Empty;
		}
	}
	
	public void makeTurnOrder(){
		// For master 1 with players 1 and 2 the result is "1:1,2". The master appears both before
		// ':' and in the list.
		turnOrder = PhotonTS.myID + ":";// the master will get the first turn normally
		for(int x = 0; x < PhotonTS.players; x++){
			turnOrder += PhotonTS.gamePlayers[x].ID;
			if(x < PhotonTS.players-1) turnOrder += ",";
		}
		Debug.Log("TurnOrder=" + turnOrder);// list all the players
	}
    

    /// <summary>
    /// This returns the last matching index. It returns -1 when the ID is not among the first
    /// PhotonTS.players entries.
    /// </summary>
    static public int getPlayerDataPosInArray(int id){
    	int thisPlayerDataPos = -1;
		for(int x = 0; x < PhotonTS.players; x++){
			if(id == PhotonTS.gamePlayers[x].ID) thisPlayerDataPos = x;
		}
	    return thisPlayerDataPos;
    }    
	
    public void sendChat(string message){
		photonView.RPC("ChatMessage", PhotonTargets.Others, message);
	}
	
	public void sendGameMessage(){
		sendGameMessage(false);
	}

	public void sendGameMessage(bool resend){
		// A resend keeps the same ID, so receivers treat it as a duplicate.
		if(resend == false) lastMessageID++;
		MasterSendMessage = false;
		// The buffered send is used once and then cleared. Buffered RPCs also reach players who
		// join later.
		if(MasterBuffered){
			photonView.RPC("GameMessage", PhotonTargets.OthersBuffered, MasterCommand, MasterMessage, lastMessageID);
			MasterBuffered = false;
		}else{
			photonView.RPC("GameMessage", PhotonTargets.Others, MasterCommand, MasterMessage, lastMessageID);
		}
		Debug.Log("GameMessage Sent: MasterCommand="+MasterCommand+", MasterMessage="+MasterMessage+", lastMessageID="+lastMessageID+", resend="+resend);
		testCounterSend++;
		waitReceivedMSGConfirm = true;
		int thisPlayerDataPos = getPlayerDataPosInArray(PhotonTS.myID);
		// myID must be in gamePlayers, because a position of -1 is out of range.
		receivedLastMSG[thisPlayerDataPos] = true;// I have survived this message, so no need to check me
	}
	 
	public void sendGameMessageToMaster(string command, string message){
		// Only one command is in flight at a time. A call made while waiting resends the pending
		// command, and the new arguments are not sent.
		if(myConfirmID == 0){
			// The integer range excludes the maximum, giving 10 to 8999999. The ID is never 0
			// (nothing pending) or 1 (the master's placeholder that it never confirms).
			myConfirmID = Random.Range(10, 9000000);
			unconfirmedCommand = command;
			unconfirmedMessage = message;
			photonView.RPC("GameMessageToMaster", PhotonTargets.MasterClient, command, message, myConfirmID);	
			testCounterSend++;
		}else{
			photonView.RPC("GameMessageToMaster", PhotonTargets.MasterClient, unconfirmedCommand, unconfirmedMessage, myConfirmID);
		}
	}
	
	public void newMasterDetected(){
		PhotonTS.newMasterDetected = false;
		if(myConfirmID != 0 && PhotonTS.isMaster){// I am waiting for confirmation...Since the newMaster is me and myConfirmID != 0, I already send this to myself since I was master previously.
			toMasterSenderID = PhotonTS.myID;
			toMasterCommand = unconfirmedCommand;
			toMasterMessage = unconfirmedMessage;
			resetClientMessageVars();
			doReceivedMasterCommand();// but I resend it, since I now am master and everybody needs to know this		
		}
		if(PhotonTS.isMaster){// reset message stuff if I am the master...in case I was trying to confirm delivery of gameMessage
			resetMasterMessageVars();
			// The master waits 5 s for a STILLMYTURN before moving the turn.
			if(myTurn == false){// no player has made a move, so let's give the turn to the next player starting with this Master
				onMasterChangeWhoTurnCheck = true;
				onMasterChangeWhoTurnCheckTimer = 0;
				Debug.Log("PlayerTurn timer started");
			}
		}else{// if I am not master, but I am playing, then inform the master that I am playing
			if(myTurn){
				sendGameMessageToMaster("STILLMYTURN", string.Empty);
				Debug.Log("I not Master, send STILLMYTURN");
			}
		}
	}
	
	public void playerNumberChanged(){
		// if a new player joins this game, we need to update the ID in the turnOrder
		// to do this we will copy al the ID from the "old" turnOrder, and set the new ID = 1...meaning a new ID into the lastClientConfirmID
		if(PhotonTS.isMaster){
			int x; // initialize the variable
			int y;
			// The copy keeps the old confirm IDs in the old order. Every slot is reset to 1,
			// meaning no confirm has been seen.
			int[] newLastClientConfirmID = new int[PhotonTS.maxPlayersPerRoom];
			for (x = 0; x < PhotonTS.maxPlayersPerRoom ; x++){
				newLastClientConfirmID[x] = lastClientConfirmID[x];// save a copy of the current IDs
				lastClientConfirmID[x] = 1;
			}
			// we need to go trough lastClientConfirmID and see if any of the current IDs match the "old" IDs
			int thisNumber;
			int numberOfPlayers;
			int pos1;
			string idString;
			
			numberOfPlayers = PhotonTS.gamePlayers.Length;
			pos1 = gamePlayersString.IndexOf(":");
			// thisNumber is the old player count, so slot y of the copy lines up with
			// originalIDs[y].
			thisNumber = int.Parse(gamePlayersString.Substring(0, pos1));
			idString = gamePlayersString.Substring(pos1+1);
			// ","[0] is the char ',' that Split expects.
			string[] originalIDs = idString.Split(","[0]);
			
			for (x = 0; x < numberOfPlayers ; x++){
				for (y = 0; y < thisNumber ; y++){
					if(PhotonTS.gamePlayers[x].ID == int.Parse(originalIDs[y])){// this ID is the same as from the turnOrder, so we need to save the lastClientConfirmID number (so the player will be able to confirm previous messages aswell.)
						lastClientConfirmID[x] = newLastClientConfirmID[y];
					}
				}
			}
			
			// This only rebuilds the local string, so the next change is compared against the
			// current list.
			makePlayerListString();// send out new string for all players
		}
	}
	
	
	[RPC]
	public void ChatMessage(string message, PhotonMessageInfo info){
		// Photon RPC call
		gameCommandIn= "CHAT";
		gameMessageIn= info.sender + ": " + message;
	}
	
	[RPC]
	public void GameMessage(string command, string message, int messageID, PhotonMessageInfo info){
		// Photon RPC call
		if(messageID > lastMessageID){// this is a new message
			PhotonPlayer player = info.sender;
			lastMessageID = messageID;
			doGameActions(command, message, player);
		}
		// A receipt is sent even for a duplicate, so the master's resend still gets counted.
		msgLock = "ReceiptGameMessage";// act upon return of lock
		// need to return a receipt on the message...to make sure we only try to get an answer from people that are in the game only
	}
	
	[RPC]
	public void GameMessageToMaster(string command, string message, int confirmID, PhotonMessageInfo info){
		// Photon RPC call
		// this message will only be called on the Master, since the message will be sent like: photonView.RPC("GameMessageToMaster", PhotonTargets.MasterClient, command, message, confirmID);
		if(PhotonTS.isMaster){
			PhotonPlayer player = info.sender;
			int thisPlayerDataPos = getPlayerDataPosInArray(player.ID);
			if(thisPlayerDataPos < 0 || thisPlayerDataPos >= lastClientConfirmID.Length) return;// sender is not one of the game players
			if(receivedCommandToMaster) return;// a command is still pending; this one is not confirmed, so the sender retries it
			// since the message get to the master twice in the case of a message request to rejoin the player variables, we need to discard the second receipt
			if(confirmID != lastClientConfirmID[thisPlayerDataPos]){// new confirmID waiting for confirm or new message entirely
				toMasterSenderID = player.ID;
				toMasterCommand = command;
				toMasterMessage = message;
				toMasterConfirmID = confirmID;
				// A repeated confirmID is then skipped as a duplicate, but it is still confirmed
				// below.
				if(confirmID != 1)lastClientConfirmID[thisPlayerDataPos] = confirmID;
				receivedCommandToMaster = true;
			}
			// need to return a receipt on the message
			if(confirmID != 1) msgLock = "ConfirmFromMaster";	
		}
	}
	
	[RPC]
	public void ConfirmFromMaster(int confirmID){
		// Stale IDs and IDs meant for other clients are ignored.
		if(confirmID == myConfirmID){
			resetClientMessageVars();
			testCounterConfirm++;
		}
	}
	
	[RPC]
	public void ReceiptGameMessage(int messageID, int playerID){
		// Photon RPC call
		// this message will only be called on the Master, since the message will be sent like: photonView.RPC("ReceiptGameMessage", PhotonTargets.MasterClient, messageID, playerID);
		// need to double check the messageID...only need to process the message if the it was the Master that started it (maybe this client did not have to re-join the room...so other players will also reutnr and Answer)
		if(messageID == lastMessageID){
			int thisPlayerDataPos = getPlayerDataPosInArray(playerID);
			if(thisPlayerDataPos < 0 || thisPlayerDataPos >= receivedLastMSG.Length) return;// playerID is not one of the game players
			testCounterConfirm++;
			receivedLastMSG[thisPlayerDataPos] = true;
			int receivedAllMSG = 0;
			for(int x = 0; x < PhotonTS.players; x++){
				if(receivedLastMSG[x]) receivedAllMSG++;
			}
			// Only the first PhotonTS.players slots are counted.
			if(receivedAllMSG == PhotonTS.players){
				msgLock = "resetMasterMessageVars";
				// when all players reply, we can reset the vars so that this process can start over again, since the game is done.
				// this is done because waitReceivedMSGConfirm is used in the Update as a lock, to prevent more messages to be send, otherwise we might render ReceiptGameMessage useless.
			}
		}
	}
	
	public void doGameActions(string command, string message, PhotonPlayer thisPlayer){
		gameCommandIn = command;
		gameMessageIn = message;
		// The message is "id" or "id:extra", and the id before the first ':' is the current turn.
		// int.Parse throws on text that is not numeric.
		if(command == "PLAYERTURN" || command == "TURNORDER"){
			int posOfPlayerDelimiter = message.IndexOf(":");
			if(posOfPlayerDelimiter == -1){// only player
				curPlayerTurn = int.Parse(message);
			}else{
				curPlayerTurn = int.Parse(message.Substring(0, posOfPlayerDelimiter));// notice that we only accept the first delimiter, since there should not be anymore...if we are sending stuff that should have more, we should make a new command
			}
			
			if(curPlayerTurn == PhotonTS.myID){
				myTurn = true;// I can now player
			}else{
				myTurn = false;
			}
		}

	}//done doGameActions
	
	
	public void doReceivedMasterCommand(){
		if(toMasterCommand == "TURNOVER"){	
			curPlayerTurn = nextPlayer(toMasterSenderID, toMasterMessage);// for the master
			if(curPlayerTurn == PhotonTS.myID){
				myTurn = true;
			}else{
				myTurn = false;
			}
			gameCommandIn = "PLAYERTURN";// for the other clients
			if(toMasterMessage == string.Empty){
				gameMessageIn = string.Empty + curPlayerTurn;
			}else{
				gameMessageIn = curPlayerTurn + ":" + toMasterMessage;
			}
		}else if(toMasterCommand == "STILLMYTURN"){// only for other client than Master after a client change
			// anyway this only happens if changeMaster happens and prepares for the player above
			curPlayerTurn = toMasterSenderID;
			onMasterChangeWhoTurnCheck = false;
			onMasterChangeWhoTurnCheckTimer = 0;
		}else{// don't have to do anymore else than this
			gameCommandIn = toMasterCommand;
			gameMessageIn = toMasterMessage;
		}
	}
	
	
	/// <summary>
	/// IDs are tried upward from id, wrapping to 0 past the highest, until one belongs to a player.
	/// With IDs 1, 2 and 5, id 2 gives 5 and id 5 gives 1. PhotonTS.players must be at least 1, or
	/// no ID ever matches. This also queues the PLAYERTURN broadcast.
	/// </summary>
	public int nextPlayer(int id, object extraCommand){
		int nextPlayer=-1;
		int maxID=0;
		int x;
		// first determine who has the highest ID...could have been done earlier
		for(x = 0; x < PhotonTS.players; x++){
			if(PhotonTS.gamePlayers[x].ID > maxID) maxID = PhotonTS.gamePlayers[x].ID;
		}
		bool found=false;
		nextPlayer=id;
		while(found == false){
			nextPlayer++;
			if(nextPlayer>maxID) nextPlayer=0;// if at end of players, jump to first ID
			// see if any of the players match this ID
			for(x = 0; x < PhotonTS.players; x++){
				if(PhotonTS.gamePlayers[x].ID == nextPlayer) found=true;
			}
		}
		if(nextPlayer == -1) Debug.LogError("Dette skal ikke skje...ID=-1");
		MasterCommand = "PLAYERTURN";
		// An empty extraCommand sends just the ID. Otherwise the message is "id:extra".
		if(object.Equals(extraCommand, string.Empty)){
			MasterMessage = string.Empty + nextPlayer;
		}else{
			MasterMessage = nextPlayer + ":" + extraCommand;
		}
		MasterSendMessage = true;
		return nextPlayer;
	}
	 
}
