using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace TelneRen.Tests
{
	public class Rec : MonoBehaviour
	{
		public static List<string> Log = new List<string>();
		public bool fail;
		void Awake() { Log.Add(name + ".Awake"); }
		void OnEnable() { Log.Add(name + ".OnEnable"); }
		void Start() { Log.Add(name + ".Start"); }
		void Update()
		{
			Log.Add(name + ".Update");
			if (fail)
				throw new InvalidOperationException("boom");
		}
		void LateUpdate() { Log.Add(name + ".LateUpdate"); }
		void OnDisable() { Log.Add(name + ".OnDisable"); }
		void OnDestroy() { Log.Add(name + ".OnDestroy"); }
		void Ping(int n) { Log.Add(name + ".Ping" + n); }
	}

	[RequireComponent(typeof(Rec))]
	public class NeedsRec : MonoBehaviour { }

	public class InheritsNeed : NeedsRec { }

	public class Holder : MonoBehaviour
	{
		public GameObject child;
		public Holder self;
		public List<Transform> list = new List<Transform>();
		public Transform outside;
		public int number;
		Dictionary<int, int> cache = new Dictionary<int, int>();
		public bool SharesCache(Holder other) { return cache == other.cache; }
	}

	public class Data : ScriptableObject
	{
		public List<int> values = new List<int>();
		[NonSerialized] public int awakes;
		void Awake() { awakes++; }
	}

	public class EngineTests : IDisposable
	{
		public EngineTests()
		{
			EngineHost.Reset();
			EngineHost.FrameTime = 0.1f;
			Rec.Log.Clear();
		}

		public void Dispose() { EngineHost.FrameTime = 1f / 30f; }

		[Fact]
		public void LifecycleRunsInUnityOrderAndDestroyedObjectsEqualNull()
		{
			GameObject go = new GameObject("a");
			Rec rec = go.AddComponent<Rec>();
			EngineHost.Frame();
			rec.enabled = false;
			EngineHost.Frame();
			rec.enabled = true;
			go.SendMessage("Ping", 7);
			Object.Destroy(go);
			Assert.True(go != null && rec);
			EngineHost.Frame();
			Assert.Equal(new[] { "a.Awake", "a.OnEnable", "a.Start", "a.Update", "a.LateUpdate", "a.OnDisable", "a.OnEnable", "a.Ping7",
				"a.Update", "a.LateUpdate", "a.OnDisable", "a.OnDestroy" }, Rec.Log);
			Assert.True(go == null && rec == null);
			Assert.False(go);
			Assert.DoesNotContain(go, EngineHost.Roots);

			// Awake waits for activation; [RequireComponent], also inherited, adds the needed one first.
			Rec.Log.Clear();
			GameObject b = new GameObject("b");
			b.SetActive(false);
			b.AddComponent<InheritsNeed>();
			Assert.NotNull(b.GetComponent<Rec>());
			Assert.Empty(Rec.Log);
			b.SetActive(true);
			Assert.Equal(new[] { "b.Awake", "b.OnEnable" }, Rec.Log);
		}

		[Fact]
		public void FindByNameAndPath()
		{
			Transform root = new GameObject("UI Root").transform;
			Transform cam = new GameObject("Camera").transform;
			Transform anchor = new GameObject("Anchor").transform;
			cam.parent = root;
			anchor.parent = cam;
			Assert.Same(anchor.gameObject, GameObject.Find("UI Root/Camera/Anchor"));
			Assert.Same(anchor.gameObject, GameObject.Find("Camera/Anchor"));
			Assert.Null(GameObject.Find("/Camera/Anchor"));
			Assert.Same(anchor, root.Find("Camera/Anchor"));
			cam.gameObject.SetActive(false);
			Assert.Null(GameObject.Find("Anchor"));
			Assert.Same(anchor, root.FindChild("Camera").Find("Anchor"));
		}

		[Fact]
		public void InstantiateClonesHierarchyAndRemapsReferences()
		{
			GameObject outside = new GameObject("outside");
			GameObject root = new GameObject("unit");
			GameObject child = new GameObject("gun");
			child.transform.parent = root.transform;
			child.AddComponent<Rec>();
			Holder h = root.AddComponent<Holder>();
			h.child = child;
			h.self = h;
			h.list.Add(child.transform);
			h.outside = outside.transform;
			h.number = 3;
			Rec.Log.Clear();

			GameObject clone = (GameObject)Object.Instantiate(root, new Vector3(4, 0, 0), Quaternion.identity);
			Holder c = clone.GetComponent<Holder>();
			Assert.Equal("unit(Clone)", clone.name);
			Assert.True(clone.transform.position == new Vector3(4, 0, 0));
			Assert.Same(clone.transform.GetChild(0).gameObject, c.child);
			Assert.NotSame(child, c.child);
			Assert.Same(c, c.self);
			Assert.Same(c.child.transform, c.list[0]);
			Assert.NotSame(h.list, c.list);
			Assert.Same(outside.transform, c.outside);
			Assert.Equal(3, c.number);
			Assert.False(c.SharesCache(h));
			Assert.Equal(new[] { "gun.Awake", "gun.OnEnable" }, Rec.Log);

			// A ScriptableObject copy has its own lists and is awoken like a new one.
			Data d = ScriptableObject.CreateInstance<Data>();
			d.values.Add(1);
			Data dc = (Data)Object.Instantiate(d);
			Assert.Equal(new[] { 1 }, dc.values);
			Assert.NotSame(d.values, dc.values);
			Assert.Equal(1, dc.awakes);
		}

		class Runner : MonoBehaviour
		{
			public List<string> log = new List<string>();
			static string T { get { return Mathf.RoundToInt(Time.time * 10).ToString(); } }

			public IEnumerator Main()
			{
				log.Add("start " + T);
				yield return new WaitForSeconds(0.25f);
				log.Add("waited " + T);
				yield return StartCoroutine(Inner());
				log.Add("after inner " + T);
				yield return Inner();
				yield return new WaitForEndOfFrame();
				log.Add("end of frame");
				throw new InvalidOperationException("coroutine boom");
			}

			IEnumerator Inner()
			{
				yield return null;
				log.Add("inner " + T);
			}

			void LateUpdate() { log.Add("late"); }
			void Tick() { log.Add("tick " + T); }
		}

		[Fact]
		public void CoroutinesWaitAndExceptionsDoNotStopTheLoop()
		{
			StringWriter output = new StringWriter();
			TextWriter old = Console.Out;
			Console.SetOut(output);
			try
			{
				Runner r = new GameObject("r").AddComponent<Runner>();
				Rec bad = new GameObject("bad").AddComponent<Rec>();
				bad.fail = true;
				Rec good = new GameObject("good").AddComponent<Rec>();
				r.StartCoroutine(r.Main());
				r.Invoke("Tick", 0.15f);
				EngineHost.Frames(6);
				Assert.Equal(new[] { "start 0", "late", "tick 2", "late", "waited 3", "late", "inner 4", "after inner 4", "late",
					"inner 5", "late", "end of frame", "late" }, r.log);
				Assert.Equal(6, Rec.Log.FindAll(s => s == "good.Update").Count);
				Assert.Equal(6, Rec.Log.FindAll(s => s == "bad.LateUpdate").Count);
			}
			finally
			{
				Console.SetOut(old);
			}
			Assert.Contains("Exception: InvalidOperationException: boom", output.ToString());
			Assert.Contains("coroutine boom", output.ToString());
		}

		[Fact]
		public void ResourcesLoadAndPlayerPrefsRoundTrip()
		{
			string dir = Path.Combine(Path.GetTempPath(), "engine-" + Guid.NewGuid().ToString("N"));
			string oldDir = Directory.GetCurrentDirectory();
			string oldPrefs = EngineHost.PlayerPrefsFile;
			Directory.CreateDirectory(Path.Combine(dir, "Assets", "Resources", "Maps"));
			File.WriteAllText(Path.Combine(dir, "Assets", "Resources", "Maps", "Forest.map.txt"), "{\"w\":3}");
			File.WriteAllText(Path.Combine(dir, "Assets", "Resources", "Maps", "Tree.prefab"), "");
			try
			{
				Directory.SetCurrentDirectory(dir);
				TextAsset map = Resources.Load("Maps/Forest.map") as TextAsset;
				Assert.Equal("{\"w\":3}", map.text);
				Assert.Equal("Forest.map", map.name);
				Assert.Null(Resources.Load("Maps/Forest"));
				Assert.Null(Resources.Load("Maps/Forest.map") as GameObject);
				GameObject tree = (GameObject)Resources.Load("Maps/Tree");
				Assert.Null(GameObject.Find("Tree"));
				Object.Instantiate(tree);
				Assert.NotNull(GameObject.Find("Tree(Clone)"));

				EngineHost.PlayerPrefsFile = Path.Combine(dir, "prefs.txt");
				PlayerPrefs.SetInt("level", 4);
				PlayerPrefs.SetString("user", "a\nb");
				PlayerPrefs.SetInt("gone", 1);
				PlayerPrefs.DeleteKey("gone");
				EngineHost.Reset();
				Assert.Equal(4, PlayerPrefs.GetInt("level"));
				Assert.Equal("a\nb", PlayerPrefs.GetString("user"));
				Assert.False(PlayerPrefs.HasKey("gone"));
				Assert.Equal(9, PlayerPrefs.GetInt("gone", 9));
			}
			finally
			{
				Directory.SetCurrentDirectory(oldDir);
				EngineHost.PlayerPrefsFile = oldPrefs;
				EngineHost.Reset();
				Directory.Delete(dir, true);
			}
		}
	}
}
