// Stand-in for the Photon cloud (name, master and game servers in one): a TCP server on this machine
// that keeps the lobby, the rooms and their actor IDs and relays RPCs between the clients of a room.
// One JSON object a line each way; the client side is stubs/Photon/PhotonNetwork.cs.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;

static class PhotonServer
{
	class Client
	{
		public int number, id;
		public string name = string.Empty;
		public StreamWriter writer;
		public Room room;
		public bool inLobby;
	}

	class Room
	{
		public string name;
		public bool visible, open;
		public int max, nextId = 1;
		public readonly List<Client> players = new List<Client>();
		public readonly List<string> buffer = new List<string>();
		public int master => players.Min(p => p.id);
	}

	static readonly object gate = new object();
	static readonly List<Client> clients = new List<Client>();
	static readonly Dictionary<string, Room> rooms = new Dictionary<string, Room>();
	static int connections, generated;

	static void Main()
	{
		string address = Environment.GetEnvironmentVariable("PHOTON_SERVER");
		if (string.IsNullOrEmpty(address)) address = "127.0.0.1:5055";
		int colon = address.LastIndexOf(':');
		string host = address.Substring(0, colon);
		IPAddress ip = IPAddress.TryParse(host, out IPAddress parsed) ? parsed : Dns.GetHostAddresses(host)[0];
		TcpListener listener = new TcpListener(ip, int.Parse(address.Substring(colon + 1)));
		listener.Start();
		Log("listening on " + address);
		while (true)
		{
			TcpClient tcp = listener.AcceptTcpClient();
			new Thread(() => Serve(tcp)) { IsBackground = true }.Start();
		}
	}

	static void Log(string text)
	{
		Console.WriteLine(DateTime.Now.ToString("HH:mm:ss.fff") + " " + text);
	}

	static void Serve(TcpClient tcp)
	{
		Client c = new Client();
		NetworkStream stream = tcp.GetStream();
		c.writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
		lock (gate)
		{
			c.number = ++connections;
			clients.Add(c);
		}
		try
		{
			StreamReader reader = new StreamReader(stream, Encoding.UTF8);
			for (string line; (line = reader.ReadLine()) != null;)
			{
				// A malformed message (bad JSON or a missing field) is logged and skipped; thrown out of
				// this thread it would end the whole server.
				try
				{
					JsonObject m = JsonNode.Parse(line).AsObject();
					lock (gate) Handle(c, m);
				}
				catch (Exception)
				{
					Log("client " + c.number + ": bad message " + line);
				}
			}
		}
		catch (IOException)
		{
		}
		lock (gate)
		{
			Leave(c);
			clients.Remove(c);
			if (c.inLobby) Log("client " + c.number + " left the lobby");
			Log("client " + c.number + " disconnected");
		}
		tcp.Close();
	}

	static void Send(Client c, string line)
	{
		try
		{
			c.writer.WriteLine(line);
		}
		catch (Exception)
		{
		}
	}

	static void Send(Client c, JsonObject m)
	{
		Send(c, m.ToJsonString());
	}

	static void Handle(Client c, JsonObject m)
	{
		if (m["name"] != null) c.name = (string)m["name"];
		switch ((string)m["op"])
		{
			case "hello":
				c.inLobby = (bool)m["lobby"];
				Log("client " + c.number + " connected" + (c.inLobby ? ", joined the lobby" : ""));
				Send(c, new JsonObject { ["ev"] = "connected", ["lobby"] = c.inLobby });
				if (c.inLobby) Send(c, RoomList());
				break;
			case "joinRandom":
				if (c.room != null) return;
				Room free = rooms.Values.FirstOrDefault(r => r.open && r.visible && (r.max == 0 || r.players.Count < r.max));
				if (free != null) Join(c, free, false);
				else
				{
					Log("client " + c.number + " '" + c.name + "': join random failed, no open room");
					Send(c, new JsonObject { ["ev"] = "joinFailed" });
				}
				break;
			case "create":
				if (c.room != null) return;
				string name = (string)m["room"];
				if (string.IsNullOrEmpty(name))
				{
					// A room created without a name gets Room1, Room2 and so on, where Photon's
					// server gives it a GUID-based name.
					do name = "Room" + ++generated; while (rooms.ContainsKey(name));
				}
				if (rooms.ContainsKey(name))
				{
					Log("client " + c.number + " '" + c.name + "': create failed, room '" + name + "' exists");
					Send(c, new JsonObject { ["ev"] = "createFailed" });
					return;
				}
				Room room = new Room { name = name, visible = (bool)m["visible"], open = (bool)m["open"], max = (int)m["max"] };
				rooms[name] = room;
				Log("room '" + name + "' created (visible " + room.visible + ", open " + room.open + ", max " + room.max + ")");
				Join(c, room, true);
				break;
			case "open":
				if (c.room == null) return;
				c.room.open = (bool)m["value"];
				Log("room '" + c.room.name + "' open = " + c.room.open);
				RoomsChanged();
				break;
			case "rpc":
				Relay(c, m);
				break;
			default:
				Log("client " + c.number + ": unknown op " + m["op"]);
				break;
		}
	}

	static void Join(Client c, Room room, bool created)
	{
		c.inLobby = false;
		c.room = room;
		c.id = room.nextId++;
		room.players.Add(c);
		JsonArray list = new JsonArray();
		foreach (Client p in room.players) list.Add(new JsonObject { ["id"] = p.id, ["name"] = p.name });
		Send(c, new JsonObject { ["ev"] = "joined", ["room"] = room.name, ["created"] = created, ["me"] = c.id, ["master"] = room.master, ["open"] = room.open, ["max"] = room.max, ["players"] = list });
		Log("client " + c.number + " '" + c.name + "' joined room '" + room.name + "' as actor " + c.id + " (" + room.players.Count + "/" + room.max + ")");
		string entered = new JsonObject { ["ev"] = "entered", ["id"] = c.id, ["name"] = c.name }.ToJsonString();
		foreach (Client p in room.players.Where(p => p != c)) Send(p, entered);
		foreach (string rpc in room.buffer) Send(c, rpc);
		RoomsChanged();
	}

	static void Leave(Client c)
	{
		Room room = c.room;
		if (room == null) return;
		int master = room.master;
		room.players.Remove(c);
		c.room = null;
		Log("actor " + c.id + " '" + c.name + "' left room '" + room.name + "'");
		if (room.players.Count == 0)
		{
			rooms.Remove(room.name);
			Log("room '" + room.name + "' closed");
		}
		else
		{
			if (room.master != master) Log("room '" + room.name + "': master switched to actor " + room.master);
			string left = new JsonObject { ["ev"] = "left", ["id"] = c.id, ["master"] = room.master }.ToJsonString();
			foreach (Client p in room.players) Send(p, left);
		}
		RoomsChanged();
	}

	/// <summary>Others, OthersBuffered and All go to the other players (the sender runs All itself), MasterClient to the master.</summary>
	static void Relay(Client c, JsonObject m)
	{
		Room room = c.room;
		string target = (string)m["target"];
		if (room == null)
		{
			Log("client " + c.number + ": rpc " + m["method"] + " outside a room dropped");
			return;
		}
		JsonObject rpc = new JsonObject { ["ev"] = "rpc", ["view"] = (string)m["view"], ["method"] = (string)m["method"], ["sender"] = c.id, ["args"] = m["args"]?.DeepClone() };
		string line = rpc.ToJsonString();
		List<Client> to = target == "MasterClient" ? room.players.Where(p => p.id == room.master).ToList() : room.players.Where(p => p != c).ToList();
		// Buffered RPCs stay in the room until it closes, even after their sender leaves. Photon
		// by default removes a leaving player's buffered events.
		if (target == "OthersBuffered") room.buffer.Add(line);
		foreach (Client p in to) Send(p, line);
		Log("rpc " + m["view"] + "." + m["method"] + " [" + string.Join(", ", m["args"]?.AsArray().Select(a => (string)a) ?? new string[0]) + "] from actor " + c.id + " to " + target + " (" + string.Join(",", to.Select(p => p.id)) + ") in '" + room.name + "'");
	}

	static string RoomList()
	{
		JsonArray list = new JsonArray();
		foreach (Room r in rooms.Values.Where(r => r.visible)) list.Add(new JsonObject { ["name"] = r.name, ["count"] = r.players.Count, ["max"] = r.max, ["open"] = r.open });
		return new JsonObject { ["ev"] = "rooms", ["rooms"] = list }.ToJsonString();
	}

	static void RoomsChanged()
	{
		string list = RoomList();
		foreach (Client c in clients.Where(c => c.inLobby)) Send(c, list);
	}
}
