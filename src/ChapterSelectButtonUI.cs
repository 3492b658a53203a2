/*
 * Carries a chapter number as public data, with no behaviour of its own.
 */
using UnityEngine;

public sealed class ChapterSelectButtonUI : MonoBehaviour
{	
	public int chapterNumber;
}
