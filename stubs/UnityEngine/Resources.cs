// Stand-in for the Unity engine (UnityEngine): Resources and TextAsset. Assets are read from
// Assets/Resources/<path>.<ext> under the current working directory, fresh on every load: text
// files give a TextAsset, a .prefab a blank template GameObject (outside the scene; Instantiate
// clones it), art and sound files a blank placeholder of their kind named after the file.
// No file gives null, as Unity does for a missing asset.
using System;
using System.IO;
using System.Runtime.CompilerServices;
using System.Text;

namespace UnityEngine
{
	public static class Resources
	{
		public static Object Load(string path)
		{
			string dir = Path.Combine("Assets", "Resources");
			string[] parts = path.Split('/');
			for (int i = 0; i < parts.Length - 1 && dir != null; i++)
				dir = Match(Directory.Exists(dir) ? Directory.GetDirectories(dir) : new string[0], parts[i]);
			if (dir == null || !Directory.Exists(dir))
				return null;
			string last = parts[parts.Length - 1];
			foreach (string file in Directory.GetFiles(dir))
			{
				string name = Path.GetFileName(file);
				if (name.Length > last.Length + 1 && name.StartsWith(last + ".", StringComparison.OrdinalIgnoreCase)
					&& name.IndexOf('.', last.Length + 1) < 0)
				{
					Object asset = LoadFile(file, typeof(Object));
					if (asset != null)
						return asset;
				}
			}
			return null;
		}

		public static Object LoadAssetAtPath(string assetPath, Type type)
		{
			return File.Exists(assetPath) ? LoadFile(assetPath, type) : null;
		}

		static string Match(string[] entries, string name)
		{
			foreach (string e in entries)
				if (string.Equals(Path.GetFileName(e), name, StringComparison.OrdinalIgnoreCase))
					return e;
			return null;
		}

		static Object LoadFile(string file, Type type)
		{
			Type kind;
			switch (Path.GetExtension(file).ToLowerInvariant())
			{
				case ".txt": case ".json": case ".bytes": case ".xml": case ".csv": case ".html": case ".htm": case ".yaml": case ".fnt":
					kind = typeof(TextAsset); break;
				case ".prefab":
					kind = typeof(GameObject); break;
				case ".png": case ".jpg": case ".jpeg": case ".tga": case ".psd": case ".gif": case ".bmp": case ".tif": case ".tiff": case ".exr":
					kind = typeof(Texture2D); break;
				case ".mp3": case ".ogg": case ".wav": case ".aif": case ".aiff": case ".mod": case ".it": case ".s3m": case ".xm":
					kind = typeof(AudioClip); break;
				case ".mat":
					kind = typeof(Material); break;
				case ".anim":
					kind = typeof(AnimationClip); break;
				default:
					return null;
			}
			if (!type.IsAssignableFrom(kind))
				return null;
			string name = Path.GetFileNameWithoutExtension(file);
			if (kind == typeof(GameObject))
				return new GameObject(name, false);
			if (kind == typeof(TextAsset))
				return new TextAsset(File.ReadAllBytes(file)) { name = name };
			Object o;
			try
			{
				o = (Object)Activator.CreateInstance(kind, true);
			}
			catch (MissingMethodException)
			{
				o = (Object)RuntimeHelpers.GetUninitializedObject(kind);
			}
			o.name = name;
			return o;
		}

		/// <summary>Nothing is kept in memory between loads, so there is nothing to free; as in Unity,
		/// GameObjects and components are refused.</summary>
		public static void UnloadAsset(Object assetToUnload)
		{
			if (assetToUnload is GameObject || assetToUnload is Component)
				Debug.LogError("UnloadAsset may only be used on individual assets and can not be used on GameObject's / Components or AssetBundles");
		}

		public static AsyncOperation UnloadUnusedAssets() { return new AsyncOperation { done = true }; }
	}

	public class TextAsset : Object
	{
		readonly byte[] data;

		internal TextAsset(byte[] data) { this.data = data; }

		public string text { get { return new UTF8Encoding(false).GetString(data).TrimStart('\uFEFF'); } }
		public byte[] bytes { get { return data; } }
	}
}
