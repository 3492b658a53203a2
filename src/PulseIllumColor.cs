using UnityEngine;

/// <summary>
/// These fields describe an illumination colour animation. Only the empty OnDestroy is implemented
/// here.
/// </summary>
public class PulseIllumColor : MonoBehaviour {
  /// <summary>
  /// Suffix of the shader channel textures (or _MainTex). 
  /// </summary>
  public string textureName = "_Illum";
  /// <summary>
  /// The frame-rate of the animation.
  /// </summary>
  public int FPS = 30;
  /// <summary>
  /// How does the animation progress?
  /// </summary>
  public AnimationCurve curve = AnimationCurve.Linear(0, 0, 1, 1);
  /// <summary>
  /// An generated texture for all colors.
  /// </summary>
  private Texture2D texture;
  /// <summary>
  /// An array of the texture colors so we can get/set them
  /// </summary>
  private Color32[] colors;
  /// <summary>
  /// The original shaders pixels
  /// </summary>
  private uint[] pixels;
  /// <summary>
  /// How long the animation has been iterating
  /// </summary>
  private float time;
  /// <summary>
  /// The frame-rate of the game.
  /// </summary>
  private float delta;

  private void OnDestroy() {
  }
}
