using System;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace TelneRen.Tests
{
	/// <summary>A game started as the player does it: a temp working directory holding a copy of the
	/// repo's Assets/Resources, a reset engine, TelneRenMain.SetNextLevel + TelneRenMain.Instance, then
	/// frames. Reads the quest state the server (LocalServer) and the client (GameEngine) hold.</summary>
	public sealed class GameFixture : IDisposable
	{
		readonly string oldDir = Directory.GetCurrentDirectory();
		readonly string dir = Path.Combine(Path.GetTempPath(), "game-" + Guid.NewGuid().ToString("N"));

		public GameFixture()
		{
			EngineHost.Reset();
			EngineHost.IsPlaying = true;
			CopyDir(Path.Combine(RepoRoot(), "Assets", "Resources"), Path.Combine(dir, "Assets", "Resources"));
			Directory.SetCurrentDirectory(dir);
			// Fresh account state (and its PlayerPrefs keys), as after a log-out.
			TelneRenState.Instance.Reset();
		}

		readonly List<System.Action> unwatch = new List<System.Action>();

		/// <summary>Events of the watched types in the order the game sent them.</summary>
		public readonly List<object> Seen = new List<object>();

		public void Watch<T>()
		{
			EventManager.EventListener<T> listener = e => Seen.Add(e);
			EventManager.Instance.AddListener(listener);
			unwatch.Add(() => EventManager.Instance.RemoveListener(listener));
		}

		public int Count<T>() { return Seen.FindAll(e => e is T).Count; }

		/// <summary>What the landing screen does before any level: the account and its squad (DataService
		/// answers both locally).</summary>
		public void LoadAccount()
		{
			TelneRenState state = TelneRenState.Instance;
			TelneRen.Backend.DataService.Instance.Account((error, account) => state.account = account);
			TelneRen.Backend.DataService.Instance.Squad(state.account.squads[0].id, (error, squad) => state.squad = squad);
		}

		public void Dispose()
		{
			foreach (System.Action a in unwatch)
				a();
			EngineHost.Reset();
			Directory.SetCurrentDirectory(oldDir);
			Directory.Delete(dir, true);
		}

		/// <summary>Starts the level and runs frames until the human's first turn has begun.</summary>
		public void Start(string map = "Level 1-1", string scenario = "Story Mode", GameMode mode = GameMode.Story)
		{
			TelneRenMain.gameMode = mode;
			TelneRenMain.SetNextLevel(map, scenario);
			_ = TelneRenMain.Instance;
			EngineHost.Frames(5);
		}

		/// <summary>A left click whose raycast lands on the hex entity with that id (the player's `hex ID`).</summary>
		public void Click(int hexID, int frames = 30)
		{
			foreach (HexEntity ent in UnityEngine.Object.FindObjectsOfType(typeof(HexEntity)))
				if (ent.Hex.id == hexID)
					EngineHost.RaycastTarget = ent.transform;
			EngineHost.ClickMouse(new Vector3(Screen.width / 2f, Screen.height / 2f, 0));
			EngineHost.Frames(frames);
			EngineHost.RaycastTarget = null;
		}

		static object Field(object o, string name)
		{
			return o.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(o);
		}

		static object GameField(string name)
		{
			return Field(GameObject.Find("TelneRenGame").GetComponent<TelneRenGame>(), name);
		}

		/// <summary>The quest the server plays on (null once it has ended).</summary>
		public Quest ServerQuest
		{
			get
			{
				foreach (Quest q in ((Dictionary<int, Quest>)Field(GameField("localServer"), "activeQuests")).Values)
					return q;
				return null;
			}
		}

		/// <summary>The FSM state the server's FSMManager keeps for an AI unit.</summary>
		public FSMState AIState(int unitID)
		{
			foreach (FSMManager fsm in ((Dictionary<int, FSMManager>)Field(GameField("localServer"), "questFSMManagers")).Values)
				return ((Dictionary<int, FSMState>)Field(fsm, "unitStates"))[unitID];
			return null;
		}

		public Quest ClientQuest { get { return (Quest)Field(GameField("gameEngine"), "quest"); } }
		public Player ActivePlayer { get { return (Player)Field(GameField("gameEngine"), "activePlayer"); } }
		public Unit ActiveUnit { get { return (Unit)Field(GameField("gameEngine"), "activeUnit"); } }

		/// <summary>A unit as server and client hold it (null when gone on both).</summary>
		public Unit Server(int unitID) { return ServerQuest.unitData.GetUnitByID(unitID); }
		public Unit Client(int unitID) { return ClientQuest.unitData.GetUnitByID(unitID); }

		/// <summary>The unit stands on the hex with the health, on the server and the client alike.</summary>
		public void AssertUnit(int unitID, int hexID, int health)
		{
			foreach (Unit u in new[] { Server(unitID), Client(unitID) })
			{
				Xunit.Assert.Equal(hexID, u.hexID);
				Xunit.Assert.Equal(health, u.health);
			}
		}

		static string RepoRoot([CallerFilePath] string file = "")
		{
			return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(file), "..", ".."));
		}

		static void CopyDir(string from, string to)
		{
			Directory.CreateDirectory(to);
			foreach (string f in Directory.GetFiles(from))
				File.Copy(f, Path.Combine(to, Path.GetFileName(f)));
			foreach (string d in Directory.GetDirectories(from))
				CopyDir(d, Path.Combine(to, Path.GetFileName(d)));
		}
	}
}
