/*
 * Reads mouse and keyboard each frame to drive a FollowUnitCamera, which Awake creates as a child,
 * and to report map clicks. A short left click on a hex or a unit sends a MouseInputEvent with
 * that hex id. A longer left drag rotates the camera, scroll opens a timed zoom window and WASD
 * flies the camera. Other keys adjust the HUD, field of view, pitch limits and time scale. Action
 * start and finish events keep a running count, and clicks and drag rotation act only when it is
 * zero.
 */
using System;
using Ionic.Zlib;
using UnityEngine;

public class InputManager : MonoBehaviour
{
    private FollowUnitCamera followUnitCamera;

    /// <summary>
    /// Covers the Hex, HexStatic and Unit layers, so click raycasts ignore every other layer.
    /// </summary>
    private int layerMask;
    private int runningActionCount;
    /// <summary>
    /// Holds the Time.time until which zooming continues. A value of 0 means no zoom window is
    /// open.
    /// </summary>
    private float scrollTimeout;
    private float currentScroll;
    /// <summary>
    /// Mouse position at the left-button press. A release within clickAnchorThreshold pixels of it
    /// counts as a click, and holding after moving that far counts as a drag.
    /// </summary>
    private Vector3 clickAnchor;
    /// <summary>
    /// Scroll magnitude needed to open a zoom window. SetMovieMode switches it between 100.1 and
    /// 0.1.
    /// </summary>
    private float scrollMoveThreshold = 100.1f;
    private float scrollTimeThreshold = 0.5f;
    private float clickAnchorThreshold = 25f;
    private bool useRawScrollWheelMode = true;
    /// <summary>
    /// Multiplier on WASD speed: 0.2 normally, and cameraMovementModifierAmount while LeftShift is
    /// held. At the base speed of 0.6, a frame moves 0.12, or 0.3 with Shift and the 0 key's amount
    /// of 0.5.
    /// </summary>
    private float cameraMovementModifier = 0.2f;
    private float cameraMovementModifierAmount = 0.5f;
    private float cameraFOV;
    private float baseCameraFOV;
    private bool fastMode;
    private bool slowMode;
    /// <summary>
    /// Id of the quest from the latest CreateQuestEvent, or -1 until one arrives.
    /// </summary>
    private int currentQuestId = -1;


    public void Awake()
    {        
        layerMask = 0;
        layerMask |= 1 << LayerMask.NameToLayer("Hex");
        layerMask |= 1 << LayerMask.NameToLayer("HexStatic");
        layerMask |= 1 << LayerMask.NameToLayer("Unit");

        // MovieMode is forced off here, so the drift mode set below is always switched on.
        TelneRenSettings.MovieMode = false;  

        var followCamera = new GameObject("FollowUnitCamera");
        followCamera.transform.parent = transform;
        
        followUnitCamera = followCamera.AddComponent<FollowUnitCamera>();
        followUnitCamera.camera.clearFlags = CameraClearFlags.SolidColor;
        followUnitCamera.camera.backgroundColor = Color.black;
                
        followUnitCamera.transform.position = new Vector3(0, 17, 0);

        followUnitCamera.SetCameraDriftMode(!TelneRenSettings.MovieMode);
    }

    private void Start()
    {
        // The starting field of view is kept so KeypadEnter can restore it.
        baseCameraFOV = Camera.main.fieldOfView;
        cameraFOV = baseCameraFOV;        
    }


    public void OnEnable()
    {
        var eventManager = EventManager.Instance;
        eventManager.AddListener<ActionStartEvent>(OnActionStart);
        eventManager.AddListener<ActionFinishEvent>(OnActionFinish);
        eventManager.AddListener<CreateQuestEvent>(OnCreateQuest);
    }


    public void OnDisable()
    {
        var eventManager = EventManager.Instance;
        eventManager.RemoveListener<ActionStartEvent>(OnActionStart);
        eventManager.RemoveListener<ActionFinishEvent>(OnActionFinish);
        eventManager.RemoveListener<CreateQuestEvent>(OnCreateQuest);
    }

    public void SetMovieMode()
    {
        // Picks the zoom threshold from the camera's drift state: 100.1 while it drifts back, 0.1
        // otherwise.
        if (followUnitCamera.ShouldDriftBack)
        {
            scrollMoveThreshold = 100.1f;
        }
        else
        {
            scrollMoveThreshold = 0.1f;
        }
    }

    public void Update()
    {
        var eventManager = EventManager.Instance;

        if (Input.GetMouseButtonDown(0))
        {
            // Recorded on press so the release check below can measure against it, in this frame
            // or a later one.
            clickAnchor = Input.mousePosition;
        }

        // A click needs no running action, no UI object under the pointer as reported by UICamera,
        // a left release this frame, and less than 25 pixels of movement since the press.
        if (runningActionCount <= 0 && UICamera.hoveredObject == null && Input.GetMouseButtonUp(0) && Vector3.Distance(clickAnchor, Input.mousePosition) < clickAnchorThreshold)
        {
            var ray = Camera.main.ScreenPointToRay(Input.mousePosition);
            RaycastHit hit;
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, layerMask))
            {
                var hexEntity = hit.transform.GetComponent<HexEntity>();
                if (hexEntity == null)
                {
                    // Try searching on the parent. Use case: static hex parent container.
                    hexEntity = hit.transform.parent.GetComponent<HexEntity>();
                }
                // A hex hit, directly or through its parent, sends its own id. A unit hit sends
                // the id of the hex the unit stands on.
                if (hexEntity != null)
                {
                    eventManager.SendEvent(new MouseInputEvent(hexEntity.Hex.id));
                }
                else
                {
                    var unitEntity = hit.transform.GetComponent<UnitEntity>();
                    if (unitEntity != null)
                    {
                        eventManager.SendEvent(new MouseInputEvent(unitEntity.Unit.hexID));
                    }
                }
            }
        }

        // Drag camera
        if (runningActionCount == 0 && UICamera.hoveredObject == null)
        {            
            // Rotation begins only once the held pointer has moved 25 pixels, and it stops on
            // release. Both checks are skipped while an action runs or the pointer is over UI.
            if (Input.GetMouseButton(0) && Vector3.Distance(clickAnchor, Input.mousePosition) >= clickAnchorThreshold)
            {
                followUnitCamera.IsRotating(true);
            }

            if (Input.GetMouseButtonUp(0))
            {
                followUnitCamera.IsRotating(false);
            }
        }

        // Zoom camera
        if (!followUnitCamera.ShouldDriftBack)
        {
            if (useRawScrollWheelMode)
            {
                // Only the magnitude is kept for the threshold tests below.
                currentScroll = Mathf.Abs(Input.GetAxisRaw("Mouse ScrollWheel"));
            }
            else
            {
                currentScroll = Mathf.Abs(Input.GetAxis("Mouse ScrollWheel"));
            }

            // Windows handles scroll/zoom much more slowly than OSX.
            // Raw input already fires 4 times as often in the same amount of time on Windows/Team City but, just to be safe.
            if (currentScroll != 0 &&
                SystemInfo.operatingSystem.StartsWith("Win"))
            {
                currentScroll *= 4;
            }

            // When idle, a scroll above the threshold opens a 0.5 s window. While the window is
            // open, any nonzero scroll pushes its end 0.5 s past now, and once time passes the end
            // with no scroll it resets to 0. For example, a raw 0.1 tick on Windows becomes 0.4,
            // clears the 0.1 threshold, and zooms every frame for the next half second.
            if (scrollTimeout == 0 && currentScroll > scrollMoveThreshold)
            {
                scrollTimeout = Time.time + scrollTimeThreshold;
            }
            else if (scrollTimeout > 0)
            {
                if (currentScroll > 0)
                {
                    scrollTimeout = Time.time + scrollTimeThreshold;
                }
                else if (Time.time >= scrollTimeout)
                {
                    scrollTimeout = 0;
                }
            }
            if (Time.time < scrollTimeout)
            {
                followUnitCamera.ZoomCamera();
            }
        }

        var cameraMoveSpeed = .6f;
        var moveCameraX = 0f;
        var moveCameraY = 0f;

        if (!followUnitCamera.ShouldDriftBack)
        {
            // Later checks overwrite earlier ones, so S wins over W and D wins over A when both
            // are held.
            if (Input.GetKey(KeyCode.W))
            {
                moveCameraY = cameraMoveSpeed;
            }
            if (Input.GetKey(KeyCode.S))
            {
                moveCameraY = -cameraMoveSpeed;
            }
            if (Input.GetKey(KeyCode.A))
            {
                moveCameraX = -cameraMoveSpeed;
            }
            if (Input.GetKey(KeyCode.D))
            {
                moveCameraX = cameraMoveSpeed;
            }

            // Number keys 1 to 0 choose the Shift speed multiplier in steps of 0.05, from 0.05 up
            // to 0.5.
            if (Input.GetKeyDown(KeyCode.Alpha1))
            {
                cameraMovementModifierAmount = .05f;
            }
            if (Input.GetKeyDown(KeyCode.Alpha2))
            {
                cameraMovementModifierAmount = .1f;
            }
            if (Input.GetKeyDown(KeyCode.Alpha3))
            {
                cameraMovementModifierAmount = .15f;
            }
            if (Input.GetKeyDown(KeyCode.Alpha4))
            {
                cameraMovementModifierAmount = .2f;
            }
            if (Input.GetKeyDown(KeyCode.Alpha5))
            {
                cameraMovementModifierAmount = .25f;
            }
            if (Input.GetKeyDown(KeyCode.Alpha6))
            {
                cameraMovementModifierAmount = .3f;
            }
            if (Input.GetKeyDown(KeyCode.Alpha7))
            {
                cameraMovementModifierAmount = .35f;
            }
            if (Input.GetKeyDown(KeyCode.Alpha8))
            {
                cameraMovementModifierAmount = .4f;
            }
            if (Input.GetKeyDown(KeyCode.Alpha9))
            {
                cameraMovementModifierAmount = .45f;
            }
            if (Input.GetKeyDown(KeyCode.Alpha0))
            {
                cameraMovementModifierAmount = .5f;
            }

            if (Input.GetKey(KeyCode.LeftShift))
            {
                cameraMovementModifier = cameraMovementModifierAmount;
            }
            // Releasing Shift restores the base multiplier of 0.2.
            if (Input.GetKeyUp(KeyCode.LeftShift))
            {
                cameraMovementModifier = .2f;
            }
        }
        // Movement stays zero while the camera drifts back, because the keys above are only read
        // otherwise.
        if (moveCameraX != 0 || moveCameraY != 0)
        {
            followUnitCamera.EditorFlyCamera(new Vector2(moveCameraX * cameraMovementModifier, moveCameraY * cameraMovementModifier));
        }

        if (Input.GetKeyDown(KeyCode.H))
        {
            // HUD visibility and the health-bar flag are each flipped separately, not set from
            // each other.
            var hudObject = HUD.Instance.gameObject;
            hudObject.SetActive(!hudObject.activeSelf);

            UnitHealthBar.hideAllHealthBars = !UnitHealthBar.hideAllHealthBars;
        }

        if (Input.GetKeyDown(KeyCode.L))
        {
            followUnitCamera.ToggleLookDirection();
        }

        if (Input.GetKeyDown(KeyCode.Z))
        {
            useRawScrollWheelMode = !useRawScrollWheelMode;
        }

        // Plus narrows the field of view by one degree and minus widens it. Enter resets it to the
        // value captured in Start.
        if (Input.GetKeyDown(KeyCode.KeypadPlus))
        {
            Camera.main.fieldOfView = (cameraFOV -= 1);
        }
        if (Input.GetKeyDown(KeyCode.KeypadMinus))
        {
            Camera.main.fieldOfView = (cameraFOV += 1);
        }
        if (Input.GetKeyDown(KeyCode.KeypadEnter))
        {
            cameraFOV = baseCameraFOV;
            Camera.main.fieldOfView = cameraFOV;
        }

        // Keypad9 and Multiply lower and raise yMinLimit, and Keypad8 and Divide lower and raise
        // yMaxLimit. The two inner moves stop when the limits meet, so they never push min above
        // max.
        if (Input.GetKeyDown(KeyCode.Keypad9))
        {
            followUnitCamera.yMinLimit--;
        }
        if (Input.GetKeyDown(KeyCode.KeypadMultiply))
        {
            if (followUnitCamera.yMinLimit < followUnitCamera.yMaxLimit)
            {
                followUnitCamera.yMinLimit++;
            }
        }
        if (Input.GetKeyDown(KeyCode.Keypad8))
        {
            if (followUnitCamera.yMaxLimit > followUnitCamera.yMinLimit)
            {
                followUnitCamera.yMaxLimit--;
            }
        }
        if (Input.GetKeyDown(KeyCode.KeypadDivide))
        {
            followUnitCamera.yMaxLimit++;
        }

        // F and G toggle separate flags, and F takes priority if both go down in one frame.
        // Turning either off sets the time scale to 1 whatever the other flag holds. For example,
        // F on gives 3, then G on gives 0.2, then F off gives 1 while slowMode stays true.
        if (Input.GetKeyDown(KeyCode.F))
        {
            fastMode = !fastMode;
            if (fastMode)
            {
                Time.timeScale = 3f;
            }
            else
            {
                Time.timeScale = 1f;
            }
        }
        else if (Input.GetKeyDown(KeyCode.G))
        {
            slowMode = !slowMode;
            if (slowMode)
            {
                Time.timeScale = 1f / 5f;
            }
            else
            {
                Time.timeScale = 1f;
            }
        }
    }

    private void OnActionStart(ActionStartEvent evt)
    {
        // Paired with OnActionFinish. The count gates clicks and drag rotation in Update.
        runningActionCount++;
    }

    private void OnActionFinish(ActionFinishEvent evt)
    {
        runningActionCount--;
    }

    private void OnCreateQuest(CreateQuestEvent evt)
    {
        currentQuestId = evt.quest.id;
    }
}
