/*
 * Acts as a background hit area that points back to its level button, so
 * LevelSelectUI.OnLevelSelect can resolve either one.
 */
using UnityEngine;

public sealed class LevelSelectButtonBgUI : MonoBehaviour
{
    public LevelSelectButtonUI mainButton;
}
