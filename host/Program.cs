// The host: plays the engine's part for the game's scripts. It builds the scene, runs frames on
// "wait", and takes typed commands on standard input (see README.md).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

namespace Host
{
	/// <summary>
	/// One instance serves the whole session: Main passes it each input line in turn, and its
	/// fields carry over from one line to the next.
	/// </summary>
	public class Commands
	{
		/// <summary>
		/// When true, each frame of a wait is followed by a sleep of one frame time. When false,
		/// the frames run back to back.
		/// </summary>
		public bool realTime = true;
		public TextWriter output = Console.Out;
		/// <summary>
		/// The first wait sets this, so OnApplicationFocus(true) is broadcast once per session,
		/// after the first frame has run.
		/// </summary>
		bool focused;

		/// <summary>Runs one command line; returns false when the session ends.</summary>
		public bool Execute(string line)
		{
			List<string> words = Split(line);
			if (words.Count == 0 || words[0].StartsWith("#")) return true;
			// Everything from the fourth word on, joined by single spaces. For send A Msg hello
			// world it is "hello world".
			string rest = string.Join(" ", words.Skip(3));
			switch (words[0])
			{
				case "send":
					GameObject target = Object(words[1]);
					// With a fourth word, the message gets one argument: the text rest, or the
					// active object at the path after a leading @. So send A Msg @Panel-Info
					// passes that GameObject.
					if (words.Count > 3) target.SendMessage(words[2], rest.StartsWith("@") ? Object(rest.Substring(1)) : (object)rest);
					else target.SendMessage(words[2]);
					break;
				case "set":
					// Three words name a static Class.member, and owner stays null. Four or more
					// give an object, then Component.member, then a value that may span several
					// words.
					if (words.Count == 3) Member(words[1], null, out object owner).SetValue(owner, words[2]);
					else Member(words[2], Object(words[1]), out object comp).SetValue(comp, rest);
					break;
				case "get":
					object value = words.Count == 2 ? Member(words[1], null, out object o1).GetValue(o1) : Member(words[2], Object(words[1]), out object o2).GetValue(o2);
					output.WriteLine(Text(value));
					break;
				case "key":
					Input.keysDown.Add((KeyCode)Enum.Parse(typeof(KeyCode), words[1]));
					break;
				case "wait":
					float seconds = float.Parse(words[1], System.Globalization.CultureInfo.InvariantCulture);
					// Taking half a frame off the end stops the loop once less than half a frame
					// is left. No frame starts that would overrun the requested time by more than
					// half a frame.
					float end = Time.realtimeSinceStartup + seconds - Engine.frameTime / 2;
					while (Time.realtimeSinceStartup < end && !Application.quitRequested)
					{
						Engine.Frame();
						if (!focused)
						{
							focused = true;
							Engine.Broadcast("OnApplicationFocus", true);
						}
						if (realTime) System.Threading.Thread.Sleep((int)(Engine.frameTime * 1000));
					}
					break;
				case "show":
					Show();
					break;
				case "quit":
					Engine.Shutdown();
					return false;
				default:
					output.WriteLine("Unknown command: " + words[0]);
					break;
			}
			// Any command can end the session this way, not only quit; a wait during which a
			// script asks to quit is one example.
			if (!Application.quitRequested) return true;
			Engine.Shutdown();
			return false;
		}

		/// <summary>Prints each on-screen panel, button and sprite, and each on-screen label with its text.</summary>
		public void Show()
		{
			foreach (GameObject go in Engine.objects)
			{
				// transform.position is the world position, so anything under a panel that
				// Scene.Build left at y = -2000 is skipped along with it. A Winner slot at x =
				// 1000 is skipped too.
				if (!go.activeInHierarchy || Math.Abs(go.transform.position.x) >= 1000f || Math.Abs(go.transform.position.y) >= 1000f) continue;
				string path = Path(go.transform);
				UILabel label = go.GetComponent<UILabel>();
				if (label != null && label.text != string.Empty) output.WriteLine("label " + path + ": " + label.text.Replace("\n", "\\n"));
				else if (go.name.StartsWith("Panel-")) output.WriteLine("panel " + path);
				else if (go.name.StartsWith("Button-") || go.GetComponent<UISprite>() != null) output.WriteLine("shown " + path);
			}
		}

		/// <summary>
		/// Leaves out the top object. For MathLabel under Question, Offset-Game, Panel-Game and UI
		/// Root (2D) it gives Panel-Game/Offset-Game/Question/MathLabel.
		/// </summary>
		static string Path(Transform t)
		{
			return t.parent == null || t.parent.parent == null ? t.name : Path(t.parent) + "/" + t.name;
		}

		static GameObject Object(string path)
		{
			return GameObject.Find(path) ?? throw new ArgumentException("No active object " + path);
		}

		/// <summary>"Component.member" on the object, or "Class.member" (static) without one.</summary>
		static Accessor Member(string name, GameObject go, out object owner)
		{
			int dot = name.LastIndexOf('.');
			string typeName = name.Substring(0, dot);
			// With an object, the type is the runtime type of its component of that name. Without
			// one, it is the first type in the host's assembly whose Name or FullName matches.
			Type type = go != null ? go.GetComponent(typeName)?.GetType()
				: typeof(Commands).Assembly.GetTypes().FirstOrDefault(t => t.Name == typeName || t.FullName == typeName);
			if (type == null) throw new ArgumentException("No " + typeName + (go != null ? " on " + go.name : string.Empty));
			owner = go?.GetComponent(typeName);
			BindingFlags flags = BindingFlags.Public | BindingFlags.NonPublic | (go != null ? BindingFlags.Instance : BindingFlags.Static);
			string member = name.Substring(dot + 1);
			// Each class in the chain is searched with DeclaredOnly, so a private field or
			// property declared in a base class is still found. At each level a field is tried
			// before a property.
			for (Type t = type; t != null; t = t.BaseType)
			{
				FieldInfo f = t.GetField(member, flags | BindingFlags.DeclaredOnly);
				if (f != null) return new Accessor(o => f.GetValue(o), (o, v) => f.SetValue(o, Engine.Convert(v, f.FieldType)));
				PropertyInfo p = t.GetProperty(member, flags | BindingFlags.DeclaredOnly);
				if (p != null) return new Accessor(o => p.GetValue(o), (o, v) => p.SetValue(o, Engine.Convert(v, p.PropertyType)));
			}
			throw new ArgumentException("No member " + name);
		}

		class Accessor
		{
			public readonly Func<object, object> GetValue;
			public readonly Action<object, object> SetValue;

			public Accessor(Func<object, object> get, Action<object, object> set)
			{
				GetValue = get;
				SetValue = set;
			}
		}

		static string Text(object value)
		{
			// Any collection other than a string prints as its items joined by commas, with nested
			// collections flattened the same way. A List<int> of 1 and 2 prints 1,2.
			if (value is System.Collections.IEnumerable list && !(value is string))
				return string.Join(",", list.Cast<object>().Select(Text));
			return Convert.ToString(value, System.Globalization.CultureInfo.InvariantCulture);
		}

		/// <summary>Splits on spaces; double quotes group words, and "" is an empty word.</summary>
		static List<string> Split(string line)
		{
			List<string> words = new List<string>();
			StringBuilder word = null;
			bool quoted = false;
			foreach (char c in line.Trim())
			{
				// A quote toggles grouping and always opens a word. So "" yields an empty word,
				// a"b c"d yields the single word ab cd, and an unclosed quote keeps the rest of
				// the line in one word.
				if (c == '"') { quoted = !quoted; word = word ?? new StringBuilder(); }
				else if (c == ' ' && !quoted) { if (word != null) words.Add(word.ToString()); word = null; }
				else (word = word ?? new StringBuilder()).Append(c);
			}
			if (word != null) words.Add(word.ToString());
			return words;
		}
	}

	public static class Program
	{
		public static int Main(string[] args)
		{
			string scene = "math";
			string adConfig = Environment.GetEnvironmentVariable("ADCONFIG_URL") ?? "http://localhost:8000/";
			// Arguments are read as name/value pairs. An unknown name skips its pair, and a lone
			// last argument is ignored.
			for (int i = 0; i + 1 < args.Length; i += 2)
			{
				if (args[i] == "--data") Application.persistentDataPath = System.IO.Path.GetFullPath(args[i + 1]);
				else if (args[i] == "--scene") scene = args[i + 1];
				else if (args[i] == "--adconfig") adConfig = args[i + 1];
				else if (args[i] == "--screen")
				{
					string[] size = args[i + 1].Split('x');
					Screen.width = int.Parse(size[0]);
					Screen.height = int.Parse(size[1]);
				}
			}
			Scene.Build(scene, adConfig);
			Commands commands = new Commands();
			string line;
			while ((line = Console.ReadLine()) != null)
			{
				string[] buttons = EtceteraAndroid.pendingAlertButtons;
				// While an alert waits, a line naming one of its buttons answers the alert instead
				// of running as a command; case and outer spaces are ignored. buttons is read
				// before Execute, so the notice below appears only when this line raised the
				// alert.
				if (buttons != null && buttons.Contains(line.Trim(), StringComparer.OrdinalIgnoreCase))
				{
					EtceteraAndroid.answerAlert(line.Trim());
					continue;
				}
				try
				{
					if (!commands.Execute(line)) return 0;
				}
				catch (Exception e)
				{
					// Argument and format errors print only their message. Anything else prints in
					// full with its stack trace, and in both cases the session goes on.
					Console.WriteLine("Error: " + (e is ArgumentException || e is FormatException ? e.Message : e.ToString()));
				}
				if (EtceteraAndroid.pendingAlertButtons != null && buttons == null)
					Console.WriteLine("Alert waiting: type one of " + string.Join(", ", EtceteraAndroid.pendingAlertButtons));
			}
			Engine.Shutdown();
			return 0;
		}
	}
}
