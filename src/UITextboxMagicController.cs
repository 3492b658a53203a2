using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// UIInput handler that supports GameObject.SendMessage and UICamera.mainCamera.
/// </summary>
public class UITextboxMagicController : MonoBehaviour
{
    /// <summary>
    /// The object the event message will be sent to (set to the local player object).
    /// </summary>
    public GameObject eventReceiver;

    /// <summary>
    /// The event message to use when the input value is processed.
    /// </summary>
    public string functionName = "OnSubmit";

    private bool initialized = false;

    private List<UITextboxMagic> children = new List<UITextboxMagic>();

    private List<UITextboxMagic> orderedChildren = new List<UITextboxMagic>();

    private bool processingKeyCode;

    public void Add(UITextboxMagic child)
    {
        children.Add(child);
    }

    // Use this for initialization
    void Start()
    {

    }

    // Update is called once per frame
    void Update()
    {

    }

    void OnGUI()
    {
        if (!initialized)
        {
            // Children are drawn in tabIndex order, so the GUI focus order follows tabIndex;
            // children that register after this first pass are never drawn.
            orderedChildren = children.OrderBy(child => child.tabIndex).ToList();

            foreach (UITextboxMagic child in orderedChildren)
            {
                child.Initialize();
            }

            initialized = true;
        }

        // Enter fires submit once per press, on its key-down; processingKeyCode stays set until an
        // event with another key code arrives.
        if (Event.current.keyCode == KeyCode.Return)
        {
            if (!processingKeyCode && eventReceiver != null && Event.current.type == EventType.KeyDown)
            {
                processingKeyCode = true;
                eventReceiver.SendMessage(functionName, SendMessageOptions.DontRequireReceiver);
            }
        }
        else
        {
            processingKeyCode = false;

            foreach (UITextboxMagic child in orderedChildren)
            {
                child.DrawGui();
            }
        }
    }
}
