// Stand-in for Photon Unity Networking's PhotonNetwork (the client): talks to stubs/PhotonServer
// over TCP (PHOTON_SERVER="host:port", default 127.0.0.1:5055) on a background thread, one JSON
// object a line, and delivers every callback and RPC on the main thread through UnityEngine.Engine.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using UnityEngine;

public static class PhotonNetwork
{
	public static bool autoJoinLobby = true;
	public static string playerName = string.Empty;
	static Session session;
	static Room current;
	static bool inLobby;
	static RoomInfo[] roomList = new RoomInfo[0];

	sealed class Session
	{
		public readonly TcpClient tcp = new TcpClient();
		public StreamWriter writer;
		public bool ready;
	}

	public static bool connected => session != null && session.ready;

	public static Room room => current;

	public static bool isMasterClient => current != null && current.local.isMasterClient;

	public static PhotonPlayer[] playerList => current == null ? new PhotonPlayer[0] : current.players.OrderBy(p => p.ID).ToArray();

	public static RoomInfo[] GetRoomList()
	{
		return roomList.ToArray();
	}

	/// <summary>
	/// The version argument is ignored here, whereas in PUN it keeps clients of different game
	/// versions apart.
	/// </summary>
	public static void ConnectUsingSettings(string version)
	{
		if (session != null) return;
		Session s = session = new Session();
		bool lobby = autoJoinLobby;
		new Thread(() => Receive(s, lobby)) { IsBackground = true, Name = "Photon" }.Start();
	}

	public static void JoinRandomRoom()
	{
		Send(new JsonObject { ["op"] = "joinRandom", ["name"] = playerName });
	}

	public static void CreateRoom(string roomName, bool isVisible, bool isOpen, int maxPlayers)
	{
		Send(new JsonObject { ["op"] = "create", ["name"] = playerName, ["room"] = roomName, ["visible"] = isVisible, ["open"] = isOpen, ["max"] = maxPlayers });
	}

	/// <summary>Closes the connection; OnLeftRoom (when in a room) and OnDisconnectedFromPhoton follow on the next frame.</summary>
	public static void Disconnect()
	{
		Session s = session;
		if (s == null) return;
		bool inRoom = current != null;
		Clear();
		s.tcp.Dispose();
		Engine.Post(() =>
		{
			if (inRoom) Engine.Broadcast("OnLeftRoom");
			Engine.Broadcast("OnDisconnectedFromPhoton");
		});
	}

	static void Clear()
	{
		session = null;
		current = null;
		inLobby = false;
		roomList = new RoomInfo[0];
	}

	static void Receive(Session s, bool lobby)
	{
		bool reached = false;
		try
		{
			string address = Environment.GetEnvironmentVariable("PHOTON_SERVER");
			if (string.IsNullOrEmpty(address)) address = "127.0.0.1:5055";
			int colon = address.LastIndexOf(':');
			s.tcp.Connect(address.Substring(0, colon), int.Parse(address.Substring(colon + 1)));
			reached = true;
			NetworkStream stream = s.tcp.GetStream();
			lock (s) s.writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
			Write(s, new JsonObject { ["op"] = "hello", ["lobby"] = lobby });
			StreamReader reader = new StreamReader(stream, Encoding.UTF8);
			for (string line; (line = reader.ReadLine()) != null;)
			{
				JsonObject m = JsonNode.Parse(line).AsObject();
				Post(s, () => Handle(s, m));
			}
		}
		catch (Exception)
		{
		}
		Post(s, () =>
		{
			bool inRoom = current != null;
			Clear();
			if (!reached) Engine.Broadcast("OnFailedToConnectToPhoton");
			else if (inRoom) Engine.Broadcast("OnLeftRoom");
			Engine.Broadcast("OnDisconnectedFromPhoton");
		});
	}

	/// <summary>Runs the action on the main thread unless that session has ended by then.</summary>
	static void Post(Session s, Action action)
	{
		Engine.Post(() =>
		{
			if (session == s) action();
		});
	}

	static void Write(Session s, JsonObject m)
	{
		lock (s)
		{
			try
			{
				s.writer.WriteLine(m.ToJsonString());
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException)
			{
			}
		}
	}

	internal static void Send(JsonObject m)
	{
		if (session?.writer == null) Debug.LogWarning("Photon: not connected, " + m["op"] + " dropped");
		else Write(session, m);
	}

	static PhotonPlayer Player(JsonNode p, int me)
	{
		int id = (int)p["id"];
		return new PhotonPlayer(id, (string)p["name"], id == me);
	}

	static void Handle(Session s, JsonObject m)
	{
		switch ((string)m["ev"])
		{
			case "connected":
				s.ready = true;
				inLobby = (bool)m["lobby"];
				Engine.Broadcast(inLobby ? "OnJoinedLobby" : "OnConnectedToMaster");
				break;
			case "rooms":
				roomList = m["rooms"].AsArray().Select(r => new RoomInfo((string)r["name"], (int)r["count"], (int)r["max"])).ToArray();
				Engine.Broadcast("OnReceivedRoomListUpdate");
				break;
			case "joined":
				int me = (int)m["me"];
				Room r = new Room((string)m["room"], (bool)m["open"], (int)m["max"]) { masterID = (int)m["master"] };
				r.players.AddRange(m["players"].AsArray().Select(p => Player(p, me)));
				r.local = r.players.First(p => p.isLocal);
				current = r;
				if (inLobby) Engine.Broadcast("OnLeftLobby");
				inLobby = false;
				if ((bool)m["created"]) Engine.Broadcast("OnCreatedRoom");
				Engine.Broadcast("OnJoinedRoom");
				break;
			case "joinFailed":
				Engine.Broadcast("OnPhotonRandomJoinFailed");
				break;
			case "createFailed":
				Engine.Broadcast("OnPhotonCreateRoomFailed");
				break;
			case "entered":
				PhotonPlayer joined = Player(m, -1);
				current.players.Add(joined);
				Engine.Broadcast("OnPhotonPlayerConnected", joined);
				break;
			case "left":
				Room room = current;
				PhotonPlayer gone = room.players.First(p => p.ID == (int)m["id"]);
				int master = room.masterID;
				room.players.Remove(gone);
				room.masterID = (int)m["master"];
				if (room.masterID != master) Engine.Broadcast("OnMasterClientSwitched", room.players.First(p => p.ID == room.masterID));
				Engine.Broadcast("OnPhotonPlayerDisconnected", gone);
				break;
			case "rpc":
				int id = (int)m["sender"];
				PhotonPlayer sender = current?.players.FirstOrDefault(p => p.ID == id) ?? new PhotonPlayer(id, string.Empty, false);
				Deliver((string)m["view"], (string)m["method"], m["args"].AsArray().Select(a => Decode((string)a)).ToArray(), sender);
				break;
		}
	}

	/// <summary>Local runs (All, MasterClient when this is the master) go through the main-thread queue too.</summary>
	internal static void SendRPC(string view, string method, PhotonTargets target, object[] args)
	{
		if (current == null)
		{
			Debug.LogWarning("Photon: RPC " + method + " dropped, not in a room");
			return;
		}
		bool local = target == PhotonTargets.All || (target == PhotonTargets.MasterClient && isMasterClient);
		if (local)
		{
			PhotonPlayer me = current.local;
			// An All RPC, or a MasterClient RPC on the master, runs here on a later frame through
			// Engine.Post. PUN instead runs it on the sending client at once, inside the RPC call.
			Post(session, () => Deliver(view, method, args, me));
		}
		if (target == PhotonTargets.MasterClient && local) return;
		JsonArray list = new JsonArray();
		foreach (object a in args) list.Add(Encode(a));
		Send(new JsonObject { ["op"] = "rpc", ["view"] = view, ["method"] = method, ["target"] = target.ToString(), ["args"] = list });
	}

	static string Encode(object a)
	{
		switch (a)
		{
			case null: return "n:";
			case int i: return "i:" + i.ToString(CultureInfo.InvariantCulture);
			case float f: return "f:" + f.ToString("R", CultureInfo.InvariantCulture);
			case bool b: return "b:" + b;
			// Types other than null, int, float and bool arrive as their ToString text. PUN sends
			// strings, vectors, arrays and more as values of their own type.
			default: return "s:" + a;
		}
	}

	static object Decode(string a)
	{
		string v = a.Substring(2);
		switch (a[0])
		{
			case 'n': return null;
			case 'i': return int.Parse(v, CultureInfo.InvariantCulture);
			case 'f': return float.Parse(v, CultureInfo.InvariantCulture);
			case 'b': return v == "True";
			default: return v;
		}
	}

	/// <summary>Calls the [RPC] methods of that name on the components of the object the view is on.</summary>
	static void Deliver(string view, string method, object[] args, PhotonPlayer sender)
	{
		// The view is matched by object name through GameObject.Find, so only an active object is
		// reached. PUN matches views by view ID.
		GameObject go = GameObject.Find(view);
		bool received = false;
		foreach (Component c in go == null ? new Component[0] : go.GetComponents<Component>())
		{
			foreach (MethodInfo mi in c.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
			{
				ParameterInfo[] ps = mi.GetParameters();
				bool info = ps.Length == args.Length + 1 && ps[args.Length].ParameterType == typeof(PhotonMessageInfo);
				if (mi.Name != method || !mi.IsDefined(typeof(global::RPC), true) || (ps.Length != args.Length && !info)) continue;
				object[] call = new object[ps.Length];
				for (int i = 0; i < args.Length; i++) call[i] = Engine.Convert(args[i], ps[i].ParameterType);
				if (info) call[args.Length] = new PhotonMessageInfo(sender);
				received = true;
				Engine.Invoke(mi, c, call);
			}
		}
		if (!received) Debug.LogError("Photon: no [RPC] method " + method + " with " + args.Length + " arguments on '" + view + "'");
	}
}
