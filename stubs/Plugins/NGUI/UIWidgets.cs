// Stand-in for NGUI 2.x (Tasharen Entertainment's UI kit): the widgets (UIWidget, UILabel, UISprite,
// UISlicedSprite, UITexture), UIPanel and UIAtlas. Nothing is drawn: each keeps what is set on it.
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Base of every drawn NGUI element: colour (with alpha) and the cached transform.
/// </summary>
public abstract class UIWidget : MonoBehaviour
{
	Color mColor = Color.white;

	public Color color { get { return mColor; } set { mColor = value; } }

	public float alpha { get { return mColor.a; } set { mColor.a = value; } }

	public Transform cachedTransform { get { return transform; } }
}

/// <summary>
/// A text label.
/// </summary>
public class UILabel : UIWidget
{
	string mText = "";

	public string text { get { return mText; } set { mText = value ?? ""; } }

	public Color effectColor = Color.black;

	/// <summary>Maximum line width in pixels (0 = no wrapping).</summary>
	public int lineWidth = 0;

	/// <summary>
	/// Printed size relative to the font size (multiply by localScale for pixels). No font is loaded,
	/// so a glyph counts as half an em wide and a line as one em high.
	/// </summary>
	public Vector2 relativeSize
	{
		get
		{
			string[] lines = mText.Split('\n');
			int longest = 0;
			foreach (string line in lines) if (line.Length > longest) longest = line.Length;
			return new Vector2(longest * 0.5f, lines.Length);
		}
	}
}

/// <summary>
/// A sprite from an atlas, named by spriteName.
/// </summary>
public class UISprite : UIWidget
{
	public enum Type { Simple, Sliced, Tiled }

	public string spriteName;

	public virtual Type type { get { return Type.Simple; } }
}

/// <summary>
/// A nine-sliced sprite.
/// </summary>
public class UISlicedSprite : UISprite
{
	public override Type type { get { return Type.Sliced; } }
}

/// <summary>
/// A widget that draws a whole texture (or the uvRect part of it).
/// </summary>
public class UITexture : UIWidget
{
	public Texture mainTexture;
	public Rect uvRect = new Rect(0f, 0f, 1f, 1f);
}

/// <summary>
/// Groups widgets; its alpha fades all of them.
/// </summary>
public class UIPanel : MonoBehaviour
{
	float mAlpha = 1f;

	public float alpha { get { return mAlpha; } set { mAlpha = Mathf.Clamp01(value); } }
}

/// <summary>
/// A texture atlas: the named sprites it holds.
/// </summary>
public class UIAtlas : MonoBehaviour
{
	[System.Serializable]
	public class Sprite { public string name; }

	public List<Sprite> spriteList = new List<Sprite>();

	/// <summary>
	/// The sprite named exactly match (ignoring case), or else every sprite whose name holds all of
	/// match's space-separated words.
	/// </summary>
	public BetterList<string> GetListOfSprites(string match)
	{
		BetterList<string> list = new BetterList<string>();
		foreach (Sprite s in spriteList)
			if (!string.IsNullOrEmpty(s.name) && string.Equals(s.name, match, System.StringComparison.OrdinalIgnoreCase))
			{
				list.Add(s.name);
				return list;
			}
		string[] words = (match ?? "").ToLowerInvariant().Split(new char[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
		foreach (Sprite s in spriteList)
		{
			if (string.IsNullOrEmpty(s.name)) continue;
			string name = s.name.ToLowerInvariant();
			bool all = true;
			foreach (string w in words) all &= name.Contains(w);
			if (all) list.Add(s.name);
		}
		return list;
	}
}
