// Stand-in for the Unity engine (UnityEngine): enums of the object model.
namespace UnityEngine
{
	public enum SendMessageOptions { RequireReceiver = 0, DontRequireReceiver = 1 }

	[System.Flags]
	public enum HideFlags { HideInInspector = 2, DontSave = 4, HideAndDontSave = 13 }

	public enum Space { World = 0, Self = 1 }
}
