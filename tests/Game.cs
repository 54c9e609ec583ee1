// Test helper: a fresh start of the game as the host makes it (its own data folder, the scene,
// the host's commands on the simulated clock), with the log captured.
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
	public sealed class Game : IDisposable
	{
		public readonly string data = Path.Combine(Path.GetTempPath(), "mathgame-" + Guid.NewGuid().ToString("N"));
		public readonly StringWriter log = new StringWriter();
		public readonly Commands commands = new Commands { realTime = false };
		readonly TextWriter console = Console.Out;

		/// <summary>prefs: "type key=value" lines written to the prefs file before the start.</summary>
		public Game(string prefs = null, string scene = "math", string screen = "1080x1920", string adConfig = "http://127.0.0.1:9/")
		{
			Directory.CreateDirectory(data);
			if (prefs != null) File.WriteAllText(Path.Combine(data, "PlayerPrefs.txt"), prefs.Replace("; ", "\n") + "\n");
			Console.SetOut(log);
			commands.output = log;
			ResetStatics();
			Application.persistentDataPath = data;
			string[] size = screen.Split('x');
			Screen.width = int.Parse(size[0]);
			Screen.height = int.Parse(size[1]);
			Scene.Build(scene, adConfig);
		}

		/// <summary>The statics of the game and the stand-ins as the app starts, taken before any test.</summary>
		static readonly (FieldInfo field, object value)[] initial = typeof(Commands).Assembly.GetTypes()
			.Where(t => (t.Namespace == null || t.Namespace == "Prime31") && !t.IsGenericTypeDefinition)
			.SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
			.Where(f => !f.IsLiteral && !f.IsInitOnly).Select(f => (f, f.GetValue(null))).ToArray();

		static void ResetStatics()
		{
			foreach (var (field, value) in initial)
			{
				field.SetValue(null, value);
				if (value is System.Collections.ICollection && !(value is Array)) value.GetType().GetMethod("Clear").Invoke(value, null);
			}
		}

		public void Run(params string[] lines)
		{
			foreach (string line in lines) commands.Execute(line);
		}

		public string Show()
		{
			StringWriter shown = new StringWriter();
			commands.output = shown;
			commands.Show();
			commands.output = log;
			return shown.ToString();
		}

		public string Get(string what)
		{
			StringWriter got = new StringWriter();
			commands.output = got;
			commands.Execute("get " + what);
			commands.output = log;
			return got.ToString().TrimEnd('\r', '\n');
		}

		public string Label(string path) => Get("\"" + path + "\" UILabel.text");

		public string Prefs => File.Exists(Path.Combine(data, "PlayerPrefs.txt")) ? File.ReadAllText(Path.Combine(data, "PlayerPrefs.txt")) : string.Empty;

		public void Dispose()
		{
			Engine.Shutdown();
			Engine.Reset();
			Console.SetOut(console);
			Directory.Delete(data, true);
		}
	}
}
