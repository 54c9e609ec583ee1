/*
 * Runs a timed arithmetic quiz of eight questions in one of four categories: plus, minus, multiply
 * and divide. It has solo, pass-and-play and Photon online modes, chosen by the static playMode
 * (1, 2, 3). startGame fills correctAnswers and stykkeTexter with makeMath, or an online guest
 * receives them through startGameFromMaster. startRound, checkAnswer or timeIsUp, and
 * nextButtonPressed then step through the questions while Update watches the Stopwatch clock. At
 * the end, solo play is scored by getScore and may level up through checkRanking, pass-and-play
 * rotates through nextPlayer, and online play exchanges results that Update compares. Rankings,
 * scores, names and play counts persist in PlayerPrefs, and UI elements are found by name and
 * hidden by moving them to y = -2000.
 */
using System;
using System.Collections;
using Boo.Lang;
using UnityEngine;
using UnityScript.Lang;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

[Serializable]
public class MathGame : MonoBehaviour
{
	public GameObject stopWatchObj;

	public GameObject GUIController;

	public GameObject holyEffect;

	private GameObject PhotonGameControlObj;

	private string GameMathLabel = "Panel-Game/Offset-Game/Question/MathLabel";

	private GameFunctions gameFunctions;

	private string mathCategory;

	private int mathCategoryNum;

	/// <summary>
	/// Number of categories; indices 0 to 3 stand for plus, minus, multiply and divide as set in
	/// setCategory, and this count sizes myRankings and myScore.
	/// </summary>
	private int antCategories = 4;

	/// <summary>
	/// Picks operand ranges in makeMath; values below 2 share the easiest ranges and values above 4
	/// share the hardest.
	/// </summary>
	private int difficultyLevel = 1;

	/// <summary>
	/// Passed to the stopwatch each round; it also scales the timeout penalty in timeIsUp, the
	/// score in getScore and the level-up time limit in checkRanking.
	/// </summary>
	private float secondsPerTick;

	/// <summary>
	/// Set while a question awaits an answer; Update treats the clock stopping while this is true
	/// as a timeout, so the methods here that stop the clock clear it too.
	/// </summary>
	private bool roundActive;

	/// <summary>
	/// Zero-based index of the current question into correctAnswers and stykkeTexter.
	/// </summary>
	private int round;

	/// <summary>
	/// One-based index of the pass-and-play player whose turn it is; 0 before the first turn.
	/// </summary>
	private int curPlayer;

	/// <summary>
	/// Operands of the question being built by makeMath: two, or three for some plus and minus
	/// levels.
	/// </summary>
	private int[] stykkeNum;

	/// <summary>
	/// Operands of the previous question, used by startGame to reject a repeat; -1 for the first
	/// question.
	/// </summary>
	private int[] prevStykke;

	/// <summary>
	/// Lets a zero dividend appear at most once per game at divide levels up to 3; reset in init.
	/// </summary>
	private bool zeroDivideDone;

	private string stykkeText;

	[NonSerialized]
	public static int maxPlayers = 4;

	private int correctAnswer;

	private string answer;

	/// <summary>
	/// Fixed at 8 in Start; it sizes correctAnswers and stykkeTexter and the online start message.
	/// </summary>
	private int questionsPerGame;

	private int numCorrectAnswers;

	/// <summary>
	/// Digits typed for the current answer, capped at 6; clearAnswer strips this many characters
	/// from stykkeText.
	/// </summary>
	private int numPadKeystokes;

	/// <summary>
	/// Sum of answer times for the game, plus secondsPerTick * 12 for each timed-out question.
	/// </summary>
	private float totalTime;

	/// <summary>
	/// Top score for the current ranking, set as a side effect of setSecondsPerTick.
	/// </summary>
	private int maxScore;

	/// <summary>
	/// Best score per category, mirrored in PlayerPrefs keys myScore0 to myScore3.
	/// </summary>
	private int[] myScore;

	private int myTotalScore;

	private bool newHighScore;

	/// <summary>
	/// Per-question answers and display texts, filled before the first round and read by
	/// startRound.
	/// </summary>
	private int[] correctAnswers;

	private string[] stykkeTexter;

	[NonSerialized]
	public static int onlineWins;

	[NonSerialized]
	public static int players;

	/// <summary>
	/// Indexed from 1 with slot 0 unused; in online play slot 2 holds the opponent's name.
	/// </summary>
	private string[] playerNames;

	private int[] playerCorrectAnswer;

	private float[] playerTotalTime;

	/// <summary>
	/// After showResultsScreen, winners[1..players] lists player indices from best to worst.
	/// </summary>
	private int[] winners;

	private string opponentStatus = string.Empty;

	[NonSerialized]
	public static float myAvgRanking;

	[NonSerialized]
	public static float opponentRanking = 2.5f;

	/// <summary>
	/// Placeholder results until setOpponentResults overwrites them.
	/// </summary>
	private int opponentCorrectAnswers = 2;

	private float opponentTotalTime = 10.5f;

	/// <summary>
	/// Online state moving through findingplayer, gamestarted, gameover and showresults, and back
	/// to disconnected on exit.
	/// </summary>
	[NonSerialized]
	public static string myOnlineGameStatus = "disconnected";

	/// <summary>
	/// Real time when the Next button appeared online; Update presses it automatically five seconds
	/// later.
	/// </summary>
	private float pressNextButtonTimer;

	private bool pressNextButtonTimerActive;

	[NonSerialized]
	public static int[] myRankings;

	[NonSerialized]
	public static int playMode;

	[NonSerialized]
	public static bool inputScreenActive;

	private bool ios;

	/// <summary>
	/// Name of the sprite colorFlash is currently tinting, or empty when none is; acts as a busy
	/// flag.
	/// </summary>
	private string colorFlashObject = string.Empty;

	private bool tutor;

	/// <summary>
	/// Tutorial step: 1 and 2 show help before starting, 3 plays a game with a final hint, 4 ends
	/// it; 99 when the tutorial is off.
	/// </summary>
	private int tutorStep;

	public virtual void Start()
	{
		// Online methods send their messages through this object.
		PhotonGameControlObj = GameObject.Find("PhotonGameControl");
		int i = 0;
		prevStykke = new int[2];
		// Missing ranking keys default to level 0.
		myRankings = new int[antCategories];
		for (i = 0; i < antCategories; i++)
		{
			if (PlayerPrefs.HasKey("Rankings" + i))
			{
				myRankings[i] = PlayerPrefs.GetInt("Rankings" + i);
			}
			else
			{
				myRankings[i] = 0;
			}
		}
		hideRatingElements();
		hideInputFieldGlow();
		// Defaults to two players when no count was saved.
		if (PlayerPrefs.HasKey("Players"))
		{
			players = PlayerPrefs.GetInt("Players");
		}
		else
		{
			players = 2;
		}
		// One extra slot so players can be indexed from 1 to maxPlayers.
		playerNames = new string[maxPlayers + 1];
		winners = new int[maxPlayers + 1];
		loadPlayerNames();
		myScore = new int[antCategories];
		myTotalScore = 0;
		// Missing score keys are written back as 0, and the total is rebuilt from the four
		// category scores rather than read from storage.
		for (i = 0; i < antCategories; i++)
		{
			if (PlayerPrefs.HasKey("myScore" + i))
			{
				myScore[i] = PlayerPrefs.GetInt("myScore" + i);
			}
			else
			{
				myScore[i] = 0;
				PlayerPrefs.SetInt("myScore" + i, 0);
			}
			myTotalScore += myScore[i];
		}
		PlayerPrefs.SetInt("myTotalScore", myTotalScore);
		setScoreLabels();
		if (PlayerPrefs.HasKey("ow"))
		{
			onlineWins = PlayerPrefs.GetInt("ow");
		}
		inputScreenActive = false;
		// The question arrays are created here, so startGame and startGameFromMaster depend on
		// Start having run.
		questionsPerGame = 8;
		correctAnswers = new int[questionsPerGame];
		stykkeTexter = new string[questionsPerGame];
		PlayerPrefs.Save();
	}

	public virtual void Update()
	{
		if (playMode == 3)
		{
			if (PhotonGameControl.waitOpponentTimeout)
			{
				PhotonGameControl.waitOpponentTimeout = false;
				if (myOnlineGameStatus == "findingplayer")
				{
					GUIController.SendMessage("challengeFriendsWhileConnectingToPlayer");
				}
			}
			// Online play does not wait for the player: five real-time seconds after a correct
			// answer or timeout, Next is pressed automatically. nextButtonPressed clears
			// pressNextButtonTimerActive at once, so this fires only once.
			if (pressNextButtonTimerActive && myOnlineGameStatus == "gamestarted" && pressNextButtonTimer + 5 < Time.realtimeSinceStartup)
			{
				StartCoroutine_Auto(nextButtonPressed());
			}
		}
		// Stopwatch.startClock turning false while the round is still active counts as the clock
		// running out; checkAnswer clears roundActive when it stops the clock, so a correct answer
		// does not land here.
		if (roundActive && !Stopwatch.startClock)
		{
			roundActive = false;
			timeIsUp();
		}
		// On the player-name screen, lights the glow of each focused name field and hides all
		// glows when none has focus.
		if (inputScreenActive)
		{
			bool noFieldFocused = true;
			for (int i = 1; i < players + 1; i++)
			{
				if (readInputFieldFocus("Input-Player" + i))
				{
					showHideItem("Input-Player" + i + "/Offset/SlicedSprite (Glow - Outer)", true);
					noFieldFocused = false;
				}
			}
			if (noFieldFocused)
			{
				hideInputFieldGlow();
			}
		}
		// Results are compared only once both sides report gameover; moving to showresults makes
		// this check fail on later frames, so the block runs once.
		if (playMode != 3 || myOnlineGameStatus != "gameover" || opponentStatus != "gameover")
		{
			return;
		}
		// Slot 1 is the local player and slot 2 the opponent.
		playerTotalTime[2] = opponentTotalTime;
		playerCorrectAnswer[2] = opponentCorrectAnswers;
		myOnlineGameStatus = "showresults";
		showHideFlashMessage(string.Empty, false);
		showResultsScreen();
		// A win needs more correct answers, or equal answers in strictly less time; a full tie is
		// not a win. Example: 7 correct in 30.2 s beats 7 correct in 31.0 s.
		bool won = false;
		if (playerCorrectAnswer[1] == playerCorrectAnswer[2] && playerTotalTime[1] < playerTotalTime[2])
		{
			won = true;
		}
		if (playerCorrectAnswer[1] > playerCorrectAnswer[2])
		{
			won = true;
		}
		if (won)
		{
			addOnlineWin();
		}
	}

	public virtual void addOnlineWin()
	{
		onlineWins++;
		// The win count persists under the key "ow", which Start reads back.
		PlayerPrefs.SetInt("ow", onlineWins);
		PlayerPrefs.Save();
	}

	public virtual void OnApplicationQuit()
	{
		PhotonNetwork.Disconnect();
		Application.Quit();
	}

	public virtual void loadPlayerNames()
	{
		// Only saved names are loaded; slots without a key keep their current value and label.
		for (int i = 1; i < maxPlayers + 1; i++)
		{
			if (PlayerPrefs.HasKey("Player" + i))
			{
				playerNames[i] = PlayerPrefs.GetString("Player" + i);
				setLabelText("Panel-PlayerNames/Input-Player" + i + "/Offset/Label", playerNames[i]);
			}
		}
	}

	public virtual void startGame()
	{
		// At tutorial steps 1 and 2, startGame only shows a help message. Its OK calls tutorHelp,
		// which advances the step and calls startGame again, so the game itself starts at step 3.
		if (tutor && tutorStep < 3)
		{
			string requesterText = null;
			if (tutorStep == 1)
			{
				requesterText = "Enter the correct answer to the math equation before time runs out.";
			}
			if (tutorStep == 2)
			{
				requesterText = "Enter your answer by using the keypad. Type in the correct answer and press OK";
			}
			GUI_Controller.requesterFunc = "tutorHelp";
			GUI_Controller.requesterObject = "MathGame";
			GUIController.SendMessage("showRequesterOK", requesterText);
			return;
		}
		init();
		if (playMode == 2 || playMode == 3)
		{
			GUIController.SendMessage("showGameScreen");
		}
		// Questions are generated in solo play, by the online master and by the first
		// pass-and-play player only. Later players and the online guest reuse the filled arrays,
		// so everyone answers the same eight questions.
		if (playMode == 1 || (playMode == 3 && PhotonNetwork.isMasterClient) || (playMode == 2 && curPlayer == 1))
		{
			for (int i = 0; i < questionsPerGame; i++)
			{
				// Online games ignore the chosen category and use two questions of each kind:
				// indices 0–1 plus, 2–3 minus, 4–5 multiply, 6–7 divide.
				if (playMode == 3)
				{
					if (i < 2)
					{
						mathCategory = "plus";
					}
					if (i >= 2 && i < 4)
					{
						mathCategory = "minus";
					}
					if (i >= 4 && i < 6)
					{
						mathCategory = "multiply";
					}
					if (i >= 6)
					{
						mathCategory = "divide";
					}
				}
				makeMath(i);
				// This loop regenerates until neither operand repeats the previous question's (a retry
				// puts that question back in stykkeNum for makeMath to copy). Question 0 seeds prevStykke with
				// -1, which never matches, so the first question is taken at once.
				while (prevStykke[0] == stykkeNum[0] || prevStykke[1] == stykkeNum[1])
				{
					Debug.Log("makeMath, prev0=" + prevStykke[0] + " st0=" + stykkeNum[0] + " prev1=" + prevStykke[1] + " st1=" + stykkeNum[1]);
					stykkeNum = prevStykke;
					makeMath(i);
				}
				correctAnswers[i] = correctAnswer;
				stykkeTexter[i] = stykkeText;
			}
		}
		// The master sends the generated questions to the guest, whose startGameFromMaster then
		// calls startGame with the arrays already filled.
		if (playMode == 3 && PhotonNetwork.isMasterClient)
		{
			masterStartGame();
		}
		if (playMode == 3)
		{
			showHideItem("Panel-Social", false);
			showHideItem("Button-Exit-Offset", false);
			showHideFlashMessage(string.Empty, false);
			myOnlineGameStatus = "gamestarted";
			// Of the two Photon players, the non-local one is taken as the opponent in slot 2.
			for (int j = 0; j < 2; j++)
			{
				if (!PhotonGameControl.gamePlayers[j].isLocal)
				{
					playerNames[2] = PhotonGameControl.gamePlayers[j].name;
				}
			}
		}
		startRound();
	}

	public virtual void init()
	{
		roundActive = false;
		round = 0;
		totalTime = 0f;
		numCorrectAnswers = 0;
		zeroDivideDone = false;
		newHighScore = false;
		if (playMode == 1)
		{
			// Solo difficulty equals the category ranking, 0 to 5, and setSecondsPerTick also sets
			// maxScore for getScore.
			difficultyLevel = myRankings[mathCategoryNum];
			secondsPerTick = setSecondsPerTick();
		}
		else if (playMode == 2)
		{
			// Pass-and-play sits between level 3 and the ranking. Ranking 0 gives
			// Mathf.Round(1.5), which rounds half to even and yields 2; ranking 5 yields 4.
			difficultyLevel = (int)Mathf.Round((3 + myRankings[mathCategoryNum]) * 0.5f);
			secondsPerTick = 2.5f;
		}
		else
		{
			// Online difficulty averages both rankings. With the opponent's 2.5 default and an own
			// average of 1, floor(1.75) is 1. Only the master sets it, since only the master
			// generates questions.
			if (playMode == 3 && PhotonNetwork.isMasterClient)
			{
                difficultyLevel = (int)Mathf.Floor((myAvgRanking + opponentRanking) / 2f);
			}
			secondsPerTick = 2.5f;
			mathCategory = "plus";
		}
		setLabelText("MathLabel2", string.Empty);
		showButton("Button-Next-Offset", false);
	}

	public virtual float setSecondsPerTick()
	{
		// Maps the ranking to seconds per tick and, as a side effect, to maxScore. A ranking
		// outside 0 to 5 returns 1 and leaves maxScore unchanged.
		float result = 1f;
		if (myRankings[mathCategoryNum] == 0)
		{
			result = 2.5f;
			maxScore = 5000;
		}
		else if (myRankings[mathCategoryNum] == 1)
		{
			result = 1.5f;
			maxScore = 8000;
		}
		else if (myRankings[mathCategoryNum] == 2)
		{
			result = 1.3f;
			maxScore = 14000;
		}
		else if (myRankings[mathCategoryNum] == 3)
		{
			result = 1.2f;
			maxScore = 22000;
		}
		else if (myRankings[mathCategoryNum] == 4)
		{
			result = 1.1f;
			maxScore = 35000;
		}
		else if (myRankings[mathCategoryNum] == 5)
		{
			result = 1f;
			maxScore = 57600;
		}
		return result;
	}

	public virtual float getMyAvgRanking()
	{
		// Mean of the four category rankings; for example, 1, 2, 2, 3 give 2.
		float sum = 0f;
		for (int i = 0; i < antCategories; i++)
		{
			sum += myRankings[i];
		}
		return sum / antCategories;
	}

	public virtual void setCategory(string cat)
	{
		// Category index is set from the name. The per-player result arrays are rebuilt with
		// players + 1 slots for one-based indexing before play starts.
		mathCategory = cat;
		if (cat == "plus")
		{
			mathCategoryNum = 0;
		}
		if (cat == "minus")
		{
			mathCategoryNum = 1;
		}
		if (cat == "multiply")
		{
			mathCategoryNum = 2;
		}
		if (cat == "divide")
		{
			mathCategoryNum = 3;
		}
		playerCorrectAnswer = new int[players + 1];
		playerTotalTime = new float[players + 1];
		curPlayer = 0;
		if (playMode == 1)
		{
			tutorStep = 99;
			// The tutorial runs when the saved checkBox preference is 1.
			if (PlayerPrefs.GetInt("checkBox") == 1)
			{
				tutor = true;
				tutorStep = 1;
			}
			else
			{
				tutor = false;
			}
			startGame();
			showHideItem("Button-ExitGame", true);
		}
		else if (playMode == 2)
		{
			// Pass-and-play waits for each player to confirm their turn before startGame runs.
			nextPlayer();
		}
	}

	public virtual void canPlayOnline()
	{
		int rankedCategories = 0;
		// Online play is allowed only once every category has ranking 1 or more, which keeps the
		// online difficulty in init at 1 or above.
		for (int i = 0; i < antCategories; i++)
		{
			if (myRankings[i] > 0)
			{
				rankedCategories++;
			}
		}
		if (rankedCategories < antCategories)
		{
			GUI_Controller.requesterFunc = string.Empty;
			GUI_Controller.requesterObject = string.Empty;
			GUIController.SendMessage("showRequesterOK", "You must practice every category before you can play Online.");
			return;
		}
		// Online games are always two players: slot 1 is local and slot 2 the opponent.
		playMode = 3;
		players = 2;
		playerCorrectAnswer = new int[players + 1];
		playerTotalTime = new float[players + 1];
		myAvgRanking = getMyAvgRanking();
		opponentStatus = string.Empty;
		string text = string.Empty;
		if (text == string.Empty)
		{
			string onlineName = playerNames[1];
			if (onlineName != string.Empty)
			{
				onlineName = "Guest" + Random.Range(0, 10000);
				playerNames[1] = "You";
			}
			PhotonGameControlObj.SendMessage("connectToOnlineGame", onlineName);
		}
		showHideFlashMessage("FINDING PLAYER...", true);
		myOnlineGameStatus = "findingplayer";
	}

	public virtual void showHideFlashMessage(string msg, bool showhide)
	{
		showHideItem("Panel-BGBlack", showhide);
		showHideItem("Panel-FlashMessage", showhide);
		setLabelText("Label-FlashMessage", msg);
		GameObject.Find("Label-FlashMessage").SendMessage("setEnable", showhide);
		setLabelText("Panel-FlashMessage/Label-TextUnder", string.Empty);
		if (!showhide)
		{
			setLabelText("Panel-FlashMessage/Label-TextUnder", string.Empty);
		}
	}

	public virtual void startGameFromMaster(string mathString)
	{
		// Parses the masterStartGame message: eight answers, each followed by a comma, then a
		// pipe, then eight comma-separated question texts. The texts hold only digits, spaces,
		// operator signs and " = ", so commas separate them unambiguously.
		Debug.Log("Received MathString=" + mathString);
		int i = 0;
		int pos = 0;
		int comma = 0;
		for (i = 0; i < questionsPerGame; i++)
		{
			// Each answer is read up to its own trailing comma; the loop stops after
			// questionsPerGame values, before the pipe.
			comma = mathString.IndexOf(",", pos);
			correctAnswers[i] = UnityBuiltins.parseInt(mathString.Substring(pos, comma - pos));
			pos = comma + 1;
		}
		pos = mathString.IndexOf("|");
		stykkeTexter = mathString.Substring(pos + 1).Split(","[0]);
		startGame();
	}

	public virtual void masterStartGame()
	{
		int i = 0;
		string text = string.Empty;
		for (i = 0; i < questionsPerGame; i++)
		{
			// Example start: answers 5 and 12 begin the message as "5,12," and the question texts
			// follow after the "|".
			text = text + correctAnswers[i];
			text = text + ",";
		}
		text = text + "|";
		for (i = 0; i < questionsPerGame; i++)
		{
			text = text + stykkeTexter[i];
			if (i < questionsPerGame - 1)
			{
				text = text + ",";
			}
		}
		PhotonGameControl.commandOut = "startgame";
		PhotonGameControl.messageOut = text;
		PhotonGameControlObj.SendMessage("sendStoredMessage");
		// Closing the room stops others from joining once the game has begun.
		PhotonNetwork.room.open = false;
	}

	public virtual void setOpponentResults(string msg)
	{
		// Expects "correct|time", the format nextButtonPressed sends; marking the opponent as
		// gameover lets Update compare results once the local player is also done.
		opponentStatus = "gameover";
		int pipe = msg.IndexOf("|");
		opponentCorrectAnswers = UnityBuiltins.parseInt(msg.Substring(0, pipe));
		opponentTotalTime = UnityBuiltins.parseFloat(msg.Substring(pipe + 1));
	}

	public virtual void exitFromOnlinePlay()
	{
		myOnlineGameStatus = "disconnected";
		roundActive = false;
		pressNextButtonTimerActive = false;
		stopClock();
		showHideFlashMessage(string.Empty, false);
		// Saved names replace "You" and the opponent's name in slots that have a key.
		loadPlayerNames();
		setLabelText(GameMathLabel, string.Empty);
		showButton("Button-OK-Offset", false);
	}

	public virtual void OnPhotonPlayerDisconnected(PhotonPlayer player)
	{
		// An opponent who leaves mid-game, before sending results, counts as a win for the local
		// player.
		if ((myOnlineGameStatus == "gamestarted" || myOnlineGameStatus == "gameover") && opponentStatus != "gameover")
		{
			if (PhotonNetwork.connected)
			{
				PhotonNetwork.Disconnect();
			}
			GUI_Controller.requesterFunc = "setMainMenu";
			GUI_Controller.requesterObject = "GUI-Controller";
			GUIController.SendMessage("showRequesterOK", "Your opponent disconnected" + "\n" + "You win the Game!");
			addOnlineWin();
			exitFromOnlinePlay();
		}
	}

	public virtual void OnDisconnectedFromPhoton()
	{
		// The message is shown only during a game, but the online state is reset in every case.
		if (myOnlineGameStatus == "gamestarted" || myOnlineGameStatus == "gameover")
		{
			GUI_Controller.requesterFunc = "setMainMenu";
			GUI_Controller.requesterObject = "GUI-Controller";
			GUIController.SendMessage("showRequesterOK", "You disconnected from Server!");
		}
		exitFromOnlinePlay();
	}

	public virtual void askQuitGame()
	{
		GameFunctions.requesterObject = "MathGame";
		GameFunctions.requesterFunc = "responseAskQuitGame";
		// GameFunctions calls responseAskQuitGame by name with the pressed button; only "OK"
		// quits.
		GameObject.Find("GameFunctions").SendMessage("requesterOKCancel", "Do you really want to quit?");
	}

	public virtual void responseAskQuitGame(string action)
	{
		if (action == "OK")
		{
			exitFromLocalPlay();
		}
	}

	public virtual void exitFromLocalPlay()
	{
		roundActive = false;
		tutor = false;
		stopClock();
		showHideFlashMessage(string.Empty, false);
		setLabelText(GameMathLabel, string.Empty);
		showHideItem("Button-ExitGame", false);
		GUIController.SendMessage("setMainMenu");
	}

	public virtual void startRound()
	{
		// Restarts the clock and loads the question for this round from the prepared arrays.
		stopWatchObj.SendMessage("startTimer", secondsPerTick);
		roundActive = true;
		correctAnswer = correctAnswers[round];
		stykkeText = stykkeTexter[round];
		setLabelText(GameMathLabel, stykkeText);
		// Typed digits are appended to stykkeText after the question, so both start fresh here.
		answer = string.Empty;
		numPadKeystokes = 0;
		// The numpad is moved back because timeIsUp slides it off-screen.
		GameObject.Find("Panel-NumPad").transform.localPosition = Vector3.zero;
	}

	public virtual IEnumerator tutorHelp()
	{
		// Runs as the OK action of tutorial messages; each call advances tutorStep. Steps 2 and 3
		// call startGame again; step 4 resumes the nextButtonPressed call that showed the final
		// hint.
		if (tutorStep == 1)
		{
			yield return new WaitForSeconds(0.5f);
		}
		tutorStep++;
		Debug.Log("tutorStep=" + tutorStep);
		if (tutorStep < 4)
		{
			startGame();
		}
		else if (tutorStep == 4)
		{
			StartCoroutine_Auto(nextButtonPressed());
		}
	}

	public virtual void requesterCurPlayerTurn()
	{
		// The OK button calls startGame, so each turn begins only after the named player confirms.
		GUI_Controller.requesterFunc = "startGame";
		GUI_Controller.requesterObject = "MathGame";
		GUIController.SendMessage("showRequesterOK", playerNames[curPlayer] + ", its your turn!\nAre you ready?");
	}

	public virtual void nextPlayer()
	{
		if (curPlayer < players)
		{
			curPlayer++;
			showHideItem("Panel-SelectCategory", false);
			showHideItem("Panel-Game", false);
			requesterCurPlayerTurn();
		}
		else
		{
			// After the last player (curPlayer equal to players), the game is counted as a
			// pass-and-play play and the results are ranked.
			addGamePlays(2);
			showResultsScreen();
		}
	}

	public virtual void showResultsScreen()
	{
		GameObject myObj = GameObject.Find("Panel-Clock");
		myObj.transform.localPosition = new Vector3(myObj.transform.localPosition.x, 126f, myObj.transform.localPosition.z);
		myObj.transform.localScale = Vector3.one;
		for (int i = 1; i < players + 1; i++)
		{
			winners[i] = i;
		}
		// Exchange sort over the one-based winners: each pair (j, k) swaps when k's player did
		// better, leaving the best first. Example: 6 correct in 40 s against 7 in 55 s ranks the
		// second player first, since more answers outweigh time.
		for (int j = 1; j < players; j++)
		{
			for (int k = j + 1; k < players + 1; k++)
			{
				if (is2BetterWinner(playerCorrectAnswer[winners[j]], playerTotalTime[winners[j]], playerCorrectAnswer[winners[k]], playerTotalTime[winners[k]]))
				{
					int swap = winners[j];
					winners[j] = winners[k];
					winners[k] = swap;
				}
			}
		}
		for (int l = 1; l < players + 1; l++)
		{
			setLabelText("Panel-MultiplayResults/Winner" + l + "/Label-Name", string.Empty + l + ". " + playerNames[winners[l]]);
			setLabelText("Panel-MultiplayResults/Winner" + l + "/Label-Results", "(" + playerCorrectAnswer[winners[l]] + "/" + questionsPerGame + ") in " + playerTotalTime[winners[l]] + " sec.");
		}
		GUIController.SendMessage("setResultScreen", players);
	}

	public virtual bool is2BetterWinner(int ans1, float time1, int ans2, float time2)
	{
		// True when the second result is better: more correct answers, or the same count with
		// strictly less time. An exact tie returns false, so the current order stays.
		bool result = false;
		if (ans1 == ans2)
		{
			if (time2 < time1)
			{
				result = true;
			}
		}
		else if (ans1 < ans2)
		{
			result = true;
		}
		return result;
	}

	public virtual void makeMath(int round)
	{
		// prevStykke keeps the last question's operands for startGame's repeat check; round 0 uses
		// -1, which no operand equals.
		if (round == 0)
		{
			prevStykke[0] = -1;
			prevStykke[1] = -1;
		}
		else
		{
			prevStykke[0] = stykkeNum[0];
			prevStykke[1] = stykkeNum[1];
		}
		stykkeNum = new int[2];
		// Random.Range with int arguments excludes the upper bound, so Range(0, 10) gives 0 to 9.
		if (mathCategory == "plus")
		{
			if (difficultyLevel < 2)
			{
				stykkeNum[0] = Random.Range(0, 10);
				stykkeNum[1] = Random.Range(1, 10);
			}
			else if (difficultyLevel == 2)
			{
				// Level 2 plus is either three single digits or a two-digit number plus one digit,
				// chosen evenly.
				if (Random.value <= 0.5f)
				{
					stykkeNum = new int[3];
					stykkeNum[0] = Random.Range(0, 10);
					stykkeNum[1] = Random.Range(1, 10);
					stykkeNum[2] = Random.Range(1, 10);
				}
				else
				{
					stykkeNum[0] = Random.Range(10, 100);
					stykkeNum[1] = Random.Range(1, 10);
				}
			}
			else if (difficultyLevel == 3)
			{
				stykkeNum = new int[3];
				stykkeNum[0] = Random.Range(10, 100);
				stykkeNum[1] = Random.Range(0, 10);
				stykkeNum[2] = Random.Range(1, 10);
			}
			else if (difficultyLevel == 4)
			{
				stykkeNum[0] = Random.Range(10, 100);
				stykkeNum[1] = Random.Range(5, 100);
			}
			else
			{
				stykkeNum[0] = Random.Range(20, 200);
				stykkeNum[1] = Random.Range(20, 100);
			}
		}
		else if (mathCategory == "minus")
		{
			if (difficultyLevel < 2)
			{
				stykkeNum[0] = Random.Range(0, 10);
				stykkeNum[1] = Random.Range(0, 10);
			}
			else if (difficultyLevel == 2)
			{
				stykkeNum[0] = Random.Range(10, 100);
				stykkeNum[1] = Random.Range(0, 10);
			}
			else if (difficultyLevel == 3)
			{
				stykkeNum = new int[3];
				stykkeNum[0] = Random.Range(20, 100);
				stykkeNum[1] = Random.Range(0, 10);
				stykkeNum[2] = Random.Range(1, 10);
			}
			else if (difficultyLevel == 4)
			{
				stykkeNum[0] = Random.Range(10, 100);
				stykkeNum[1] = Random.Range(1, 100);
			}
			else
			{
				stykkeNum[0] = Random.Range(20, 100);
				stykkeNum[1] = Random.Range(20, 100);
			}
			// The swap keeps answers non-negative where the ranges could make the second operand
			// larger. At levels 2 and 3 the first operand is already large enough; level 3 gives
			// at least 20 - 9 - 9 = 2.
			if ((difficultyLevel < 2 || difficultyLevel >= 4) && stykkeNum[1] > stykkeNum[0])
			{
				int swap = stykkeNum[0];
				stykkeNum[0] = stykkeNum[1];
				stykkeNum[1] = swap;
			}
		}
		else if (mathCategory == "multiply")
		{
			if (difficultyLevel < 2)
			{
				stykkeNum[0] = Random.Range(1, 5);
				stykkeNum[1] = Random.Range(0, 5);
			}
			else if (difficultyLevel == 2)
			{
				stykkeNum[0] = Random.Range(1, 10);
				stykkeNum[1] = Random.Range(0, 10);
			}
			else if (difficultyLevel == 3)
			{
				stykkeNum[0] = Random.Range(1, 20);
				stykkeNum[1] = Random.Range(0, 10);
			}
			else if (difficultyLevel == 4)
			{
				stykkeNum[0] = Random.Range(10, 20);
				stykkeNum[1] = Random.Range(0, 20);
			}
			else
			{
				stykkeNum[0] = Random.Range(10, 20);
				stykkeNum[1] = Random.Range(5, 20);
			}
		}
		else if (mathCategory == "divide")
		{
			// Divide picks a quotient and a divisor, then shows their product as the dividend so
			// the division is exact. The divisor starts at 1.
			if (difficultyLevel < 2)
			{
				// A zero quotient, which shows a 0 dividend, is possible only until it has
				// appeared once in the game.
				if (zeroDivideDone)
				{
					stykkeNum[0] = Random.Range(1, 5);
				}
				else
				{
					stykkeNum[0] = Random.Range(0, 5);
				}
				stykkeNum[1] = Random.Range(1, 5);
			}
			else if (difficultyLevel == 2)
			{
				if (zeroDivideDone)
				{
					stykkeNum[0] = Random.Range(1, 10);
				}
				else
				{
					stykkeNum[0] = Random.Range(0, 10);
				}
				stykkeNum[1] = Random.Range(1, 8);
			}
			else if (difficultyLevel == 3)
			{
				if (zeroDivideDone)
				{
					stykkeNum[0] = Random.Range(1, 15);
				}
				else
				{
					stykkeNum[0] = Random.Range(0, 10);
				}
				stykkeNum[1] = Random.Range(1, 10);
			}
			else if (difficultyLevel == 4)
			{
				stykkeNum[0] = Random.Range(10, 20);
				stykkeNum[1] = Random.Range(1, 10);
			}
			else
			{
				stykkeNum[0] = Random.Range(10, 20);
				stykkeNum[1] = Random.Range(5, 10);
			}
			if (stykkeNum[0] == 0)
			{
				zeroDivideDone = true;
			}
		}
		correctAnswer = 0;
		stykkeText = string.Empty;
		if (mathCategory == "divide")
		{
			// Example: quotient 3 and divisor 4 show "12 / 4" with answer 3.
			correctAnswer = stykkeNum[0];
			int dividend = stykkeNum[0] * stykkeNum[1];
			stykkeText = dividend + " / " + stykkeNum[1];
		}
		else
		{
			// Plus sums the operands, minus subtracts the rest from the first, and multiply
			// multiplies them all, with the operator written between each. For example, {15, 4, 7}
			// in minus gives "15 - 4 - 7" with answer 4.
			for (int i = 0; i < stykkeNum.Length; i++)
			{
				if (mathCategory == "plus")
				{
					correctAnswer += stykkeNum[i];
					stykkeText = stykkeText + stykkeNum[i];
					if (i < stykkeNum.Length - 1)
					{
						stykkeText = stykkeText + " + ";
					}
				}
				else if (mathCategory == "minus")
				{
					if (i == 0)
					{
						correctAnswer = stykkeNum[0];
					}
					else
					{
						correctAnswer -= stykkeNum[i];
					}
					stykkeText = stykkeText + stykkeNum[i];
					if (i < stykkeNum.Length - 1)
					{
						stykkeText = stykkeText + " - ";
					}
				}
				else if (mathCategory == "multiply")
				{
					if (i == 0)
					{
						correctAnswer = stykkeNum[i];
					}
					else
					{
						correctAnswer *= stykkeNum[i];
					}
					stykkeText = stykkeText + stykkeNum[i];
					if (i < stykkeNum.Length - 1)
					{
						stykkeText = stykkeText + " * ";
					}
				}
			}
		}
		// The player's typed digits are appended after this " = ".
		stykkeText = stykkeText + " = ";
		setLabelText(GameMathLabel, stykkeText);
		answer = string.Empty;
	}

	public virtual void addGamePlays(int pMode)
	{
		// The play counter for pMode starts at 1 when no count is saved; solo games then check
		// doFeedback.
		int plays = 1;
		if (PlayerPrefs.HasKey("pMode" + pMode))
		{
			plays = PlayerPrefs.GetInt("pMode" + pMode) + 1;
		}
		PlayerPrefs.SetInt("pMode" + pMode, plays);
		PlayerPrefs.Save();
		if (playMode == 1)
		{
			doFeedback();
		}
	}

	public virtual void doFeedback()
	{
		int gamesPlayed = 0;
		// Sums play counts for modes 1 to 3. GameFunctions is asked for a rating prompt at 12, 24
		// and 50 games, a fan page at 20, 40 and 60, and feedback at 8 and 80.
		for (int i = 1; i < antCategories; i++)
		{
			if (PlayerPrefs.HasKey("pMode" + i))
			{
				gamesPlayed += PlayerPrefs.GetInt("pMode" + i);
			}
		}
		switch (gamesPlayed)
		{
		case 12:
		case 24:
		case 50:
			GameObject.Find("GameFunctions").SendMessage("rate");
			break;
		}
		switch (gamesPlayed)
		{
		case 20:
		case 40:
		case 60:
			GameObject.Find("GameFunctions").SendMessage("showFanPage");
			break;
		default:
			if (gamesPlayed == 80 || gamesPlayed == 8)
			{
				GameObject.Find("GameFunctions").SendMessage("showFeedback");
			}
			break;
		}
	}

	public virtual void pressNumPad(GameObject obj)
	{
		if (obj.name == "Button-Clear")
		{
			AudioController.Play("ClearButton");
			clearAnswer();
			return;
		}
		AudioController.Play("Numpad");
		// The button's name is the digit appended. clearAnswer removes numPadKeystokes characters,
		// which relies on each name being one character long; input stops after six digits.
		if (numPadKeystokes < 6)
		{
			numPadKeystokes++;
			stykkeText = stykkeText + obj.name;
			answer = answer + obj.name;
			setLabelText(GameMathLabel, stykkeText);
		}
	}

	public virtual void clearAnswer()
	{
		// Strips only the typed digits, leaving the question text in place.
		stykkeText = stykkeText.Substring(0, stykkeText.Length - numPadKeystokes);
		setLabelText(GameMathLabel, stykkeText);
		answer = string.Empty;
		numPadKeystokes = 0;
	}

	public virtual void checkAnswer()
	{
		AudioController.Play("Button");
		// Ignored when no digits are typed or once the clock has stopped.
		if (answer != string.Empty && Stopwatch.startClock)
		{
			if (UnityBuiltins.parseInt(answer) == correctAnswer)
			{
				if (AudioController.IsPlaying("ClockTicking"))
				{
					AudioController.Stop("ClockTicking");
				}
				AudioController.Play("CorrectAnswer");
				numCorrectAnswers++;
				stopClock();
				// Stopwatch.clockTimer at this point is the time taken on this question and is
				// added to the game total.
				totalTime += Stopwatch.clockTimer;
				roundActive = false;
				// Rounded to one decimal for display, e.g. 3.46 becomes 3.5.
				float answerTime = Mathf.Round(Stopwatch.clockTimer * 10f) / 10f;
				stykkeText = stykkeText + "\nYou answered correct\nin " + answerTime + " seconds!";
				setLabelText(GameMathLabel, string.Empty);
				setLabelText("MathLabel2", stykkeText);
				showHideItem("Panel-NumPad", false);
				StartCoroutine_Auto(colorFlash("Question/Sprite (Popup requester BG)", new Color(0f, 255f, 0f), 0.4f));
				showButton("Button-Next-Offset", true);
				if (playMode == 3)
				{
					pressNextButtonTimer = Time.realtimeSinceStartup;
					pressNextButtonTimerActive = true;
				}
			}
			else
			{
				// A wrong answer clears the digits but leaves the clock running, so the player can
				// try again.
				AudioController.Play("WrongAnswer");
				clearAnswer();
				StartCoroutine_Auto(colorFlash("Question/Sprite (Popup requester BG)", new Color(255f, 0f, 0f), 0.3f));
			}
		}
	}

	public virtual void stopClock()
	{
		Stopwatch.startClock = false;
		if (AudioController.IsPlaying("ClockTicking"))
		{
			AudioController.Stop("ClockTicking");
		}
	}

	public virtual void timeIsUp()
	{
		AudioController.Stop("ClockTicking");
		AudioController.Play("TimeIsUp");
		// A timeout adds secondsPerTick * 12, the time getScore treats as worth zero points; at
		// 2.5 that is 30 s.
		totalTime += secondsPerTick * 12f;
		stykkeText = "TIME IS UP!\nYou did not answer correctly\nTry again...";
		setLabelText(GameMathLabel, string.Empty);
		setLabelText("MathLabel2", stykkeText);
		iTween.MoveTo(GameObject.Find("Panel-NumPad"), new Vector3(0f, -2000f, 0f), 0.6f);
		StartCoroutine_Auto(colorFlash("Question/Sprite (Popup requester BG)", new Color(255f, 0f, 0f), 0.4f));
		showButton("Button-Next-Offset", true);
		if (playMode == 3)
		{
			pressNextButtonTimer = Time.realtimeSinceStartup;
			pressNextButtonTimerActive = true;
		}
	}

	public virtual void showButton(string btn, bool show)
	{
		GameObject myObj = GameObject.Find(btn);
		// Shown buttons move to y = 0 and pop from scale 0.1 to 1; hidden ones move to y = -2000.
		if (show)
		{
			myObj.transform.localPosition = new Vector3(myObj.transform.localPosition.x, 0f, myObj.transform.localPosition.z);
			myObj.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
			Hash hash = new Hash();
			hash.Add("scale", Vector3.one);
			hash.Add("time", 0.7f);
			hash.Add("easetype", "easeOutElastic");
			iTween.ScaleTo(myObj, hash);
		}
		else
		{
			myObj.transform.localPosition = new Vector3(myObj.transform.localPosition.x, -2000f, myObj.transform.localPosition.z);
		}
	}

	public virtual IEnumerator nextButtonPressed()
	{
		pressNextButtonTimerActive = false;
		// round + 1 equals questionsPerGame on the last question. In the tutorial the final hint
		// is shown instead, and its OK re-enters this coroutine through tutorHelp with tutorStep
		// 4.
		if (tutor && tutorStep == 3 && round + 1 == questionsPerGame && playMode != 3)
		{
			string tutorText = "Score is based on how quickly you answered. You can level up if you are really quick.";
			GUI_Controller.requesterFunc = "tutorHelp";
			GUI_Controller.requesterObject = "MathGame";
			GUIController.SendMessage("showRequesterOK", tutorText);
		}
		else
		{
			AudioController.Play("Button");
			round++;
			if (round < questionsPerGame)
			{
				showButton("Button-Next-Offset", false);
				setLabelText("MathLabel2", string.Empty);
				startRound();
			}
			else
			{
				// This rounded total, not totalTime, is stored as the player's result in modes 2
				// and 3.
				float roundedTime = Mathf.Round(totalTime * 10f) / 10f;
				stykkeText = "Results:\n" + numCorrectAnswers + " of " + questionsPerGame + " correct." + "\n" + "Total time: " + roundedTime + " seconds";
				setLabelText(GameMathLabel, string.Empty);
				setLabelText("MathLabel2", stykkeText);
				showButton("Button-Next-Offset", false);
				GUIController.SendMessage("hideClockAnim");
				showHideItem("Button-ExitGame", false);
				if (tutor)
				{
					tutor = false;
					GUIController.SendMessage("turnOffHelp");
				}
				if (playMode == 1)
				{
					// getScore also updates the saved best score and sets newHighScore.
					int score = getScore();
					showHideItem("Panel-myScore", true);
					// Scores above 200 count up over 1.2 s, with iTween calling onUpdateScoreValue
					// and countScoreComplete by name. The 1.5 s wait lets the count finish before
					// the high-score and level-up effects.
					if (score > 200)
					{
						GameObject myObj = GameObject.Find("MathGame");
						Hash hash = new Hash();
						hash.Add("from", 0);
						hash.Add("to", score);
						hash.Add("time", 1.2f);
						hash.Add("onupdate", "onUpdateScoreValue");
						hash.Add("oncomplete", "countScoreComplete");
						hash.Add("easetype", "easeOutQuad");
						iTween.ValueTo(myObj, hash);
						AudioController.Play("CountScore");
						yield return new WaitForSeconds(1.5f);
					}
					else
					{
						setLabelText("Label-myScore", string.Empty + score);
					}
					if (newHighScore)
					{
						GameObject myObj = GameObject.Find("NewHighScore");
						myObj.transform.localPosition = new Vector3(myObj.transform.localPosition.x, 0f, myObj.transform.localPosition.z);
						myObj.transform.localScale = new Vector3(5f, 5f, 1f);
						Hash hash = new Hash();
						hash.Add("scale", new Vector3(1f, 1f, 1f));
						hash.Add("easetype", "easeOutCubic");
						hash.Add("time", 0.6f);
						iTween.ScaleTo(myObj, hash);
					}
					// A level-up plays its own presentation, so the high-score sound plays only
					// when there is no level-up.
					if (checkRanking())
					{
						yield return new WaitForSeconds(1f);
					}
					else if (newHighScore)
					{
						AudioController.Play("HighScore");
					}
					newHighScore = false;
					showHideItem("Button-OK-Offset", true);
					setLabelText("Button-OK-Offset/Button-OKFinish/Label", "New\nGame");
					addGamePlays(1);
					// After more than three solo games, the challenge-friends panel is offered.
					if (PlayerPrefs.GetInt("pMode1") > 3)
					{
						GUIController.SendMessage("showChallengeFriends");
					}
				}
				if (playMode == 2)
				{
					playerCorrectAnswer[curPlayer] = numCorrectAnswers;
					playerTotalTime[curPlayer] = roundedTime;
					showButton("Button-OK-Offset", true);
					setLabelText("Button-OK-Offset/Button-OKFinish/Label", "OK");
				}
				if (playMode == 3)
				{
					playerCorrectAnswer[1] = numCorrectAnswers;
					playerTotalTime[1] = roundedTime;
					showButton("Button-OK-Offset", true);
					setLabelText("Button-OK-Offset/Button-OKFinish/Label", "OK");
					// Online results are sent as "correct|time", which setOpponentResults parses
					// on the other side.
					PhotonGameControl.commandOut = "gameover";
					PhotonGameControl.messageOut = playerCorrectAnswer[1] + "|" + playerTotalTime[1];
					PhotonGameControlObj.SendMessage("sendStoredMessage");
					addGamePlays(3);
				}
			}
		}
	}

	public virtual void okButtonPressed()
	{
		AudioController.Play("Button");
		showButton("Button-OK-Offset", false);
		hideRatingElements();
		showHideItem("Panel-myScore", false);
		showHideItem("NewHighScore", false);
		showHideItem("Panel-ChallengeFriends", false);
		showHideItem("Panel-Social", false);
		setLabelText("MathLabel2", string.Empty);
		if (playMode == 1)
		{
			GUIController.SendMessage("exitGame");
		}
		if (playMode == 2)
		{
			nextPlayer();
		}
		if (playMode == 3)
		{
			// Online, the player waits here; Update shows the results once the opponent's gameover
			// has also arrived.
			showHideFlashMessage("Waiting opponent...", true);
			setLabelText("Panel-FlashMessage/Label-TextUnder", "Opponent is still playing,\nPlease wait");
			myOnlineGameStatus = "gameover";
		}
	}

	public virtual void onUpdateScoreValue(float val)
	{
		int score = (int)val;
		setLabelText("Label-myScore", string.Empty + score);
	}

	public virtual void countScoreComplete()
	{
		AudioController.Stop("CountScore");
	}

	public virtual bool checkRanking()
	{
		bool result = false;
		// A level-up needs all eight answers correct in a total under secondsPerTick * 8 * 4, e.g.
		// under 80 s at 2.5, and stops at level 5.
		if (numCorrectAnswers == questionsPerGame && totalTime < secondsPerTick * questionsPerGame * 4f && myRankings[mathCategoryNum] < 5)
		{
			myRankings[mathCategoryNum]++;
			saveRanking();
			// The new level, 1 to 5, selects the matching Rating1 to Rating5 badge.
			StartCoroutine_Auto(presentNewRating(myRankings[mathCategoryNum]));
			result = true;
		}
		return result;
	}

	public virtual void saveRanking()
	{
		PlayerPrefs.SetInt("Rankings" + mathCategoryNum, myRankings[mathCategoryNum]);
		PlayerPrefs.Save();
	}

	public virtual void setScoreLabels()
	{
		for (int i = 0; i < antCategories; i++)
		{
			setLabelText("myScore-Category" + i + "/Label", string.Empty + myScore[i]);
		}
		setLabelText("Label-myTotalScore", string.Empty + myTotalScore);
	}

	public virtual int getScore()
	{
		// Score falls linearly from maxScore as the average time per question rises, reaching 0 at
		// secondsPerTick * 12. Example: maxScore 5000, secondsPerTick 2.5 and totalTime 16 give an
		// average of 2 s at about 166.7 points a second, so the score is floor(5000 - 333.3) =
		// 4666.
		float avgTime = totalTime / questionsPerGame;
		float pointsPerSecond = maxScore / (secondsPerTick * 12f);
		int score = (int)Mathf.Floor(maxScore - avgTime * pointsPerSecond);
		if (score > myScore[mathCategoryNum])
		{
			// The first score in a category is saved but not announced as a new high score.
			if (myScore[mathCategoryNum] > 0)
			{
				newHighScore = true;
			}
			myScore[mathCategoryNum] = score;
			PlayerPrefs.SetInt("myScore" + mathCategoryNum, myScore[mathCategoryNum]);
			// The total is rebuilt from all four category scores so it stays their sum.
			myTotalScore = 0;
			for (int i = 0; i < antCategories; i++)
			{
				myTotalScore += myScore[i];
			}
			PlayerPrefs.SetInt("myTotalScore", myTotalScore);
			PlayerPrefs.Save();
			setScoreLabels();
		}
		return score;
	}

	public virtual IEnumerator presentNewRating(int lev)
	{
		// Animates the header, then the badge for lev, then spawns holyEffect; hideRatingElements
		// moves them all off-screen again.
		GameObject myObj = null;
		myObj = GameObject.Find("Offset-RatingCategory/Label-Header");
		myObj.transform.localPosition = new Vector3(myObj.transform.localPosition.x, 140f, myObj.transform.localPosition.z);
		myObj.transform.localScale = new Vector3(500f, 5f, 1f);
		Hash hash = new Hash();
		hash.Add("scale", new Vector3(56f, 56f, 1f));
		hash.Add("easetype", "easeOutCubic");
		hash.Add("time", 0.6f);
		iTween.ScaleTo(myObj, hash);
		AudioController.Play("LevelUp");
		yield return new WaitForSeconds(0.6f);
		myObj = GameObject.Find("Offset-RatingCategory/Rating" + lev);
		myObj.transform.localPosition = new Vector3(myObj.transform.localPosition.x, 0f, myObj.transform.localPosition.z);
		myObj.transform.localScale = new Vector3(5f, 5f, 1f);
		Hash hash2 = new Hash();
		hash2.Add("scale", Vector3.one);
		hash2.Add("easetype", "easeinQuad");
		hash2.Add("time", 0.4f);
		iTween.ScaleTo(myObj, hash2);
		yield return new WaitForSeconds(0.4f);
		Object.Instantiate(holyEffect, new Vector3(0f, 0.75f, -9f), Quaternion.identity);
	}

	public virtual void hideRatingElements()
	{
		GameObject myObj = null;
		myObj = GameObject.Find("Offset-RatingCategory/Label-Header");
		myObj.transform.localPosition = new Vector3(myObj.transform.localPosition.x, -2000f, myObj.transform.localPosition.z);
		myObj = GameObject.Find("Offset-RatingCategory/Label-Under");
		myObj.transform.localPosition = new Vector3(myObj.transform.localPosition.x, -2000f, myObj.transform.localPosition.z);
		for (int i = 1; i < 6; i++)
		{
			myObj = GameObject.Find("Offset-RatingCategory/Rating" + i);
			myObj.transform.localPosition = new Vector3(myObj.transform.localPosition.x, -2000f, myObj.transform.localPosition.z);
		}
	}

	public virtual void setPlayerNames()
	{
		for (int i = 1; i < players + 1; i++)
		{
			playerNames[i] = readLabelText("Panel-PlayerNames/Input-Player" + i + "/Offset/Label");
			// Placeholder text and "You" become "Player n" and are not saved. Other names are
			// saved when a key already exists or the name is longer than two characters.
			if (playerNames[i] == "Type name here" || playerNames[i] == "You")
			{
				playerNames[i] = "Player " + i;
			}
			else if (PlayerPrefs.HasKey("Player" + i))
			{
				PlayerPrefs.SetString("Player" + i, playerNames[i]);
			}
			else if (playerNames[i].Length > 2)
			{
				PlayerPrefs.SetString("Player" + i, playerNames[i]);
			}
		}
		PlayerPrefs.Save();
		// Ends the focus-glow tracking that Update does while this screen is open.
		inputScreenActive = false;
	}

	public virtual void hideInputFieldGlow()
	{
		showHideItem("Input-Player1/Offset/SlicedSprite (Glow - Outer)", false);
		showHideItem("Input-Player2/Offset/SlicedSprite (Glow - Outer)", false);
		showHideItem("Input-Player3/Offset/SlicedSprite (Glow - Outer)", false);
		showHideItem("Input-Player4/Offset/SlicedSprite (Glow - Outer)", false);
	}

	public virtual void setLabelText(string objectName, string myText)
	{
		UILabel myLabel = null;
		GameObject labelObj = null;
		// The named object and its UILabel must exist, or the lookup fails.
		labelObj = GameObject.Find(objectName);
		myLabel = labelObj.GetComponent("UILabel") as UILabel;
		myLabel.text = myText;
	}

	public virtual string readLabelText(string objectName)
	{
		UILabel myLabel = null;
		GameObject labelObj = null;
		labelObj = GameObject.Find(objectName);
		myLabel = labelObj.GetComponent("UILabel") as UILabel;
		return myLabel.text;
	}

	public virtual bool readInputFieldFocus(string objectName)
	{
		UIInput myInput = null;
		GameObject inputObj = null;
		inputObj = GameObject.Find(objectName);
		myInput = inputObj.GetComponent("UIInput") as UIInput;
		return myInput.selected;
	}

	public virtual IEnumerator colorFlash(string objectName, Color col, float pause)
	{
		// While another flash is running, this call does nothing, so a second quick flash is
		// dropped rather than overlapping and restoring the wrong color.
		if (colorFlashObject == string.Empty)
		{
			colorFlashObject = objectName;
			Color color = default(Color);
			UISprite sp = null;
			GameObject myObj = null;
			myObj = GameObject.Find(objectName);
			sp = myObj.GetComponent("UISprite") as UISprite;
			color = sp.color;
			sp.color = col;
			yield return new WaitForSeconds(pause);
			// The sprite's original color returns after pause seconds and the busy flag is
			// released.
			sp.color = color;
			colorFlashObject = string.Empty;
		}
	}

	public virtual void showHideItem(string item, bool show)
	{
		GameObject myObj = GameObject.Find(item);
		if (show)
		{
			myObj.transform.localPosition = new Vector3(myObj.transform.localPosition.x, 0f, myObj.transform.localPosition.z);
		}
		else
		{
			myObj.transform.localPosition = new Vector3(myObj.transform.localPosition.x, -2000f, myObj.transform.localPosition.z);
		}
	}

	public virtual void Main()
	{
	}
}
