// Stand-in for the Unity engine (UnityEngine): Screen, Resolution and QualitySettings of a desktop
// player window. SetResolution and SetQualityLevel keep what they are given.
namespace UnityEngine
{
	public static class Screen
	{
		static Resolution current = new Resolution { width = 1280, height = 720 };

		public static int width { get { return current.width; } }
		public static int height { get { return current.height; } }
		/// <summary>
		/// This stub always returns 96, while Unity reports the actual DPI of the display.
		/// </summary>
		public static float dpi { get { return 96f; } }
		public static bool fullScreen { get; private set; }
		public static Resolution currentResolution { get { return current; } }

		public static Resolution[] resolutions
		{
			get
			{
				// This stub returns a fixed list, while Unity lists the modes the monitor
				// supports.
				return new[] { new Resolution { width = 800, height = 600 }, new Resolution { width = 1024, height = 768 },
					new Resolution { width = 1280, height = 720 }, new Resolution { width = 1920, height = 1080 } };
			}
		}

		public static void SetResolution(int width, int height, bool fullscreen)
		{
			current = new Resolution { width = width, height = height };
			fullScreen = fullscreen;
		}
	}

	public struct Resolution
	{
		public int width { get; set; }
		public int height { get; set; }
	}

	public static class QualitySettings
	{
		static int level = 3;

		public static int GetQualityLevel() { return level; }
		public static void SetQualityLevel(int index) { SetQualityLevel(index, true); }
		public static void SetQualityLevel(int index, bool applyExpensiveChanges) { level = System.Math.Max(0, System.Math.Min(5, index)); }
	}
}
