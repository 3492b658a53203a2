using UnityEngine;

/// <summary>
/// Textbox widget using GUI controls.
/// </summary>
public class UITextboxMagic : MonoBehaviour
{
    /// <summary>
    /// The max length the value can be.
    /// </summary>
    private int mMaxCharacterLength;

    /// <summary>
    /// Bounds set to the size of the assigned placeholderLabel.
    /// </summary>
    private Rect mRect;

    public GameObject mobileMoveUpTarget;

    public GameObject mobileMoveUpOffset;

    /// <summary>
    /// The text that will hold the input's result.
    /// </summary>
    [HideInInspector]
    public string text = string.Empty;

    /// <summary>
    /// The image used for towlornig when input text is selected.
    /// </summary>
    public GameObject highlight;

    /// <summary>
    /// The placholder label where the textbox is drawn on.
    /// </summary>
    public UILabel placeholderLabel;

    public bool magicWidth;

    public int tabIndex;

    /// <summary>
    /// The max length the value can be.
    /// </summary>
    public int maxCharacterLength;

    /// <summary>
    /// True for a password input (displays input as *).
    /// </summary>
    public bool isPassword;

    /// <summary>
    /// Skin used for GUI controls.
    /// </summary>
    [SerializeField]
    private GUISkin inputText;

    private UITextboxMagicController controller;

    private float factor;

    private string oldText;

    private bool hasFocus;

    private Vector3 originalPosition;

    private float offsetY;

    private static UITextboxMagic focus;

    public void Awake()
    {
        // Every textbox needs a UITextboxMagicController on some ancestor, because Awake registers
        // with it right away.
        controller = FindInParent<UITextboxMagicController>();
        controller.Add(this);
    }

    private T FindInParent<T>() where T : Component
    {
        return this.FindInParent<T>(this.transform.parent);
    }

    private T FindInParent<T>(Transform parent) where T : Component
    {
        // Walks up the hierarchy one parent at a time; if no ancestor has the component, the walk
        // reaches a null parent and throws instead of returning null.
        T component = parent.GetComponent<T>();

        if (component == null)
        {
            component = this.FindInParent<T>(parent.transform.parent);
        }

        return component;
    }

    public void Start()
    {
        // The original position is taken in Start, so mobileMoveUpTarget must be assigned before
        // the scene starts.
        originalPosition = mobileMoveUpTarget.transform.localPosition;
    }

    public void Initialize()
    {
        // Converts the label's world position to screen space; GUI coordinates grow downward,
        // hence Screen.height - v.y.
        Vector3 v = UICamera.mainCamera.WorldToScreenPoint(placeholderLabel.transform.position);
        mRect = new Rect(v.x, Screen.height - v.y, placeholderLabel.lineWidth / (magicWidth ? 2 : 1), placeholderLabel.transform.localScale.y);
        // A max length of zero means no limit, replaced here by a large cap.
        mMaxCharacterLength = (maxCharacterLength == 0) ? 100000 : maxCharacterLength;

        // The NGUI label is hidden because the text field is drawn in its place from now on.
        NGUITools.SetActive(placeholderLabel.gameObject, false);
    }


    public void DrawGui()
    {
        if (!this.gameObject.activeSelf)
        {
            return;
        }

        // The control name must be set just before the field so the focus checks below can match
        // it against this.name.
        GUI.SetNextControlName(this.name);

        if (isPassword)
        {
            text = GUI.PasswordField(mRect, text, "*"[0], mMaxCharacterLength, inputText.textField);
        }
        else
        {
            // Newlines are removed so that a pasted line break never reaches the single-line
            // field.
            text = GUI.TextField(mRect, text.Replace("\n", string.Empty).Replace("\r", string.Empty), mMaxCharacterLength, inputText.textField);
        }

        // The placeholder text is drawn only while the box is empty and unfocused.
        if (text.Length == 0 && !GUI.GetNameOfFocusedControl().Equals(this.name))
        {
            GUI.Label(mRect, placeholderLabel.text, inputText.textField);
        }

        // The error-state message goes out once per focus change, on the first edit while focused,
        // not on every keystroke.
        if (GUI.GetNameOfFocusedControl().Equals(this.name) && GUI.changed)
        {
            if (!hasFocus)
            {
                hasFocus = true;
                SendMessageUpwards("DisableTBMErrorState", this.name, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            hasFocus = false;
        }

        if (highlight != null)
        {
            NGUITools.SetActive(highlight, GUI.GetNameOfFocusedControl().Equals(this.name));
        }
    }

    public void TogglePasswordVisibility()
    {
        isPassword = !isPassword;
        GA.API.Design.NewEvent("button:show_password:" + !isPassword);
    }
}
