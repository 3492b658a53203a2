// The start: does the part of the host (the Unity player, or the Unity editor in edit mode) and nothing else.
// It creates the Game scene's root, TelneRenMain, runs frames of the engine stand-in's player loop and feeds
// it the commands read from standard input, one a line; the game's own log goes to standard output.
using System;
using System.Globalization;
using System.Text;
using UnityEngine;

static class Program
{
	static TelneRenMain main;

	static int Main(string[] args)
	{
		if (args.Length == 3 && args[0] == "play")
		{
			TelneRenMain.SetNextLevel(args[1], args[2]);
			main = TelneRenMain.Instance;
		}
		else if (args.Length == 1 && args[0] == "edit")
		{
			// The editor enables TelneRenMain in the open scene without entering play mode.
			EngineHost.IsPlaying = false;
			main = TelneRenMain.Instance;
			main.gameObject.SendMessage("Awake");
			main.gameObject.SendMessage("OnEnable");
		}
		else
		{
			Console.Error.WriteLine("usage: Player play \"<map>\" \"<scenario>\" | Player edit   (commands on standard input)");
			return 2;
		}
		EngineHost.Frame();
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;
			Console.WriteLine("> " + line);
			if (line == "quit")
				break;
			try
			{
				Run(line);
			}
			catch (Exception ex)
			{
				Console.WriteLine("! " + ex.Message);
			}
		}
		return 0;
	}

	static void Run(string line)
	{
		string[] words = Split(line);
		switch (words[0])
		{
		case "frames":
			EngineHost.Frames(int.Parse(words[1]));
			break;
		case "hex":
			// A left click whose raycast lands on the hex entity with that id.
			int hexID = int.Parse(words[1]);
			HexEntity target = null;
			foreach (HexEntity ent in UnityEngine.Object.FindObjectsOfType(typeof(HexEntity)))
				if (ent.Hex != null && ent.Hex.id == hexID)
					target = ent;
			if (target == null)
				throw new ArgumentException("no hex entity " + hexID);
			EngineHost.RaycastTarget = target.transform;
			EngineHost.RaycastPoint = target.transform.position;
			EngineHost.ClickMouse(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
			EngineHost.Frames(2);
			EngineHost.RaycastTarget = null;
			break;
		case "click":
			GameObject go = GameObject.Find(words[1]);
			if (go == null)
				throw new ArgumentException("no object " + words[1]);
			UICamera.Notify(go, "OnClick", null);
			EngineHost.Frame();
			break;
		case "key":
			EngineHost.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
			EngineHost.Frames(2);
			break;
		case "tree":
			foreach (GameObject root in EngineHost.Roots)
				Print(root.transform, 0);
			break;
		case "new-map":
			main.CreateMap(ParseFloat(words[1]), ParseFloat(words[2]), int.Parse(words[3]), int.Parse(words[4]));
			break;
		case "edit-map":
			main.EditMap(words[1]);
			break;
		case "new-scenario":
			main.CreateScenario(words[1]);
			break;
		case "edit-scenario":
			main.EditScenario(words[1], words[2]);
			break;
		case "save-map":
			// An optional name is what the inspector would set on the map before saving.
			if (words.Length > 1)
				main.map.name = words[1];
			TelneRenAsset.SaveMap(main.Map);
			break;
		case "save-scenario":
			// The inspector names the scenario and its metadata, which is saved under its own names.
			if (words.Length > 1)
			{
				main.scenario.name = words[1];
				main.scenario.metadata.mapName = main.scenario.mapName;
				main.scenario.metadata.scenarioName = words[1];
			}
			TelneRenAsset.SaveScenario(main.Scenario);
			break;
		default:
			throw new ArgumentException("unknown command " + words[0]);
		}
	}

	static void Print(Transform t, int depth)
	{
		StringBuilder sb = new StringBuilder(new string(' ', depth * 2)).Append(t.name);
		if (!t.gameObject.activeSelf)
			sb.Append(" (inactive)");
		UILabel label = t.GetComponent<UILabel>();
		if (label != null)
			sb.Append(" \"").Append(label.text).Append('"');
		Console.WriteLine(sb.ToString());
		foreach (Transform child in t)
			Print(child, depth + 1);
	}

	static float ParseFloat(string s)
	{
		return float.Parse(s, CultureInfo.InvariantCulture);
	}

	// Splits on spaces, keeping "quoted words" together.
	static string[] Split(string line)
	{
		var parts = new System.Collections.Generic.List<string>();
		StringBuilder word = new StringBuilder();
		bool quoted = false, inWord = false;
		foreach (char c in line)
		{
			if (c == '"') { quoted = !quoted; inWord = true; }
			else if (c == ' ' && !quoted) { if (inWord) parts.Add(word.ToString()); word.Clear(); inWord = false; }
			else { word.Append(c); inWord = true; }
		}
		if (inWord)
			parts.Add(word.ToString());
		return parts.ToArray();
	}
}
