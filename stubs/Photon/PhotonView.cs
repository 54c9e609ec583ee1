// Stand-in for Photon Unity Networking's PhotonView, PhotonTargets, PhotonPlayer, PhotonMessageInfo,
// Room, RoomInfo and the RPC attribute: the members the game's scripts use. A view is known by the
// name of its object, so an RPC reaches the same-named object on the other clients.
using System;
using System.Collections.Generic;
using System.Text.Json.Nodes;
using UnityEngine;

public enum PhotonTargets
{
	All,
	Others,
	MasterClient,
	OthersBuffered
}

[AttributeUsage(AttributeTargets.Method)]
public class RPC : Attribute
{
}

public class PhotonView : MonoBehaviour
{
	public static PhotonView Get(Component component)
	{
		return component.GetComponent<PhotonView>();
	}

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		PhotonNetwork.SendRPC(gameObject.name, methodName, target, parameters);
	}
}

public class PhotonPlayer
{
	public readonly int ID;
	public readonly string name;
	public readonly bool isLocal;

	public PhotonPlayer(int id, string name, bool isLocal)
	{
		ID = id;
		this.name = name;
		this.isLocal = isLocal;
	}

	public bool isMasterClient => PhotonNetwork.room != null && PhotonNetwork.room.masterID == ID;

	public override string ToString()
	{
		return "#" + ID + " '" + name + "'";
	}
}

public class PhotonMessageInfo
{
	public readonly PhotonPlayer sender;

	public PhotonMessageInfo(PhotonPlayer sender)
	{
		this.sender = sender;
	}
}

public class RoomInfo
{
	public readonly string name;
	protected int count;
	public readonly int maxPlayers;

	public RoomInfo(string name, int playerCount, int maxPlayers)
	{
		this.name = name;
		count = playerCount;
		this.maxPlayers = maxPlayers;
	}

	public virtual int playerCount => count;
}

public class Room : RoomInfo
{
	internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
	internal PhotonPlayer local;
	internal int masterID;
	bool isOpen;

	public Room(string name, bool open, int maxPlayers) : base(name, 0, maxPlayers)
	{
		isOpen = open;
	}

	public override int playerCount => players.Count;

	/// <summary>Closing a room keeps JoinRandomRoom from choosing it; the server is told.</summary>
	public bool open
	{
		get => isOpen;
		set
		{
			isOpen = value;
			PhotonNetwork.Send(new JsonObject { ["op"] = "open", ["value"] = value });
		}
	}
}
