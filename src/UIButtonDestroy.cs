using UnityEngine;

/// <summary>
/// Super simple script that destroys the target when the button is clicked.
/// </summary>

[AddComponentMenu("NGUI/Interaction/Button Destroy")]
public class UIButtonDestroy : MonoBehaviour
{
	public GameObject target;

	/// <summary>
	/// Does nothing when no target is assigned.
	/// </summary>
	void OnClick ()
	{
		if (target != null)
        {
            Destroy(target);
        }
	}
}
