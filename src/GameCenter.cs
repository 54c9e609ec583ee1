/*
 * Declares static player and challenge state along with private friend and leaderboard arrays, and
 * no code shown here reads or writes them.
 */
using System;
using UnityEngine;

[Serializable]
public class GameCenter : MonoBehaviour
{
	[NonSerialized]
	public static bool playerReady;
	[NonSerialized]
	public static int numFriends;
	private string[] friendsIds;
	private string[] friendsAlias;
	private string[] friendsDisplayName;
	[NonSerialized]
	public static string challengeLeaderboardId;
	private int numLederboards;
	private string[] leaderboardIds;
	
	public virtual void Main()
	{
	}
}
