using UnityEngine;

/// <summary>
/// Textbox widget using GUI controls.
/// </summary>
public class UITextboxMagic_Old : MonoBehaviour
{
	/// <summary>
	/// The max length the value can be.
	/// </summary>
	int mMaxCharacterLength;
	
	/// <summary>
	/// Bounds set to the size of the assigned placeholderLabel.
	/// </summary>
	Rect mRect;

	/// <summary>
	/// The image used for towlornig when input text is selected.
	/// </summary>
	public GameObject highlight;
	
	/// <summary>
	/// The placholder label where the textbox is drawn on.
	/// </summary>
	public UILabel placeholderLabel;

	public bool magicWidth;

	/// <summary>
	/// The object the event message will be sent to (set to the local player object).
	/// </summary>
	public GameObject eventReceiver;

	/// <summary>
	/// The event message to use when the input value is processed.
	/// </summary>
	public string functionName = "OnSubmit";

	/// <summary>
	/// The max length the value can be.
	/// </summary>
	public int maxCharacterLength;
	
	/// <summary>
	/// True for a password input (displays input as *).
	/// </summary>
	public bool isPassword;

	/// <summary>
	/// The text that will hold the input's result.
	/// </summary>
	[HideInInspector]
	public string text = string.Empty;

	/// <summary>
	/// Skin used for GUI controls.
	/// </summary>
	[SerializeField]
	private GUISkin inputText;
	
	bool initialized;
	
	/// <summary>
	/// Assign the appropriate values to mMaxCharacterLength and mRect.
	/// </summary>
	private void OnGUI()
	{
		// Layout is computed on the first OnGUI call, when the camera and the label positions are
		// ready.
		if(!initialized)
		{
			Vector3 v = UICamera.mainCamera.WorldToScreenPoint(placeholderLabel.transform.position);
            // In screen space y points up, while GUI space points down, so y is flipped;
            // magicWidth halves the width.
            mRect = new Rect(v.x, Screen.height - v.y, placeholderLabel.lineWidth / (magicWidth ? 2 : 1), placeholderLabel.transform.localScale.y);
			// Zero means no limit, so a large cap stands in for it.
			mMaxCharacterLength = (maxCharacterLength == 0) ? 100000 : maxCharacterLength;
			
			NGUITools.SetActive(placeholderLabel.gameObject, false);
			
			initialized = true;
		}

		if (Event.current.keyCode == KeyCode.Return)
		{
			// Submit goes out only from the focused box, once per press on its key-down, and the
			// current text is passed as the message argument.
			if (eventReceiver != null && Event.current.type == EventType.KeyDown && GUI.GetNameOfFocusedControl().Equals(this.name))
			{
				eventReceiver.SendMessage(functionName, text, SendMessageOptions.DontRequireReceiver);
			}
		}
		else
		{
			// The name is set right before the field so GetNameOfFocusedControl can find this box.
			GUI.SetNextControlName(this.name);

			if (isPassword)
			{
				text = GUI.PasswordField(mRect, text, "*"[0], mMaxCharacterLength, inputText.textField);
			}
			else
			{
				// Line breaks are removed so the text stays on a single line.
				text = GUI.TextField(mRect, text.Replace("\n", string.Empty).Replace("\r", string.Empty), mMaxCharacterLength, inputText.textField);
			}

            if (text.Length == 0 && !GUI.GetNameOfFocusedControl().Equals(this.name))
			{
				GUI.Label(mRect, placeholderLabel.text, inputText.textField);
			}

            if (highlight != null)
            {
                NGUITools.SetActive(highlight, GUI.GetNameOfFocusedControl().Equals(this.name));
            }
		}
	}

    public void TogglePasswordVisibility()
    {
        isPassword = !isPassword;
    }
}
