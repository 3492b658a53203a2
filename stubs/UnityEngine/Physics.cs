// Stand-in for the Unity engine (UnityEngine): Physics.Raycast, RaycastHit, LayerMask, Collision.
// There is no physics scene: a raycast hits what the player set as EngineHost.RaycastTarget (at
// EngineHost.RaycastPoint) when that object is alive and its layer is in the mask.
namespace UnityEngine
{
	public static class Physics
	{
		public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float distance, int layerMask)
		{
			hitInfo = new RaycastHit();
			Transform t = EngineHost.RaycastTarget;
			if (t == null || ((1 << t.gameObject.layer) & layerMask) == 0)
				return false;
			hitInfo.transform = t;
			hitInfo.point = EngineHost.RaycastPoint;
			return true;
		}

		public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
		{
			return Raycast(ray.origin, ray.direction, out hitInfo, distance, layerMask);
		}
	}

	public struct RaycastHit
	{
		public Vector3 point { get; internal set; }
		public Transform transform { get; internal set; }
	}

	/// <summary>Layer names: Unity's built-in ones and the game's own from layer 8 on.</summary>
	public struct LayerMask
	{
		static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI", "", "",
			"Hex", "HexStatic", "HexIndicator", "Prop", "PropStatic", "Unit", "Light", "NGUI", "Shrapnel", "Splatter" };

		public static int NameToLayer(string layerName)
		{
			return string.IsNullOrEmpty(layerName) ? -1 : System.Array.IndexOf(names, layerName);
		}

		public static string LayerToName(int layer)
		{
			return layer >= 0 && layer < names.Length ? names[layer] : "";
		}
	}

	public class Collision
	{
		public Transform transform { get; }
	}
}
