/*
 * Drives a follow camera that orbits a shared, static target object at a clamped pitch, yaw and
 * distance, easing toward the desired values each frame. Game events received through EventManager
 * choose which human-owned unit the target drifts toward. CameraTarget and CameraResume events
 * temporarily override that choice, remembering the earlier unit in prevUnit and blocking engine
 * updates until the drift settles. LateUpdate first moves the target, by fly input or else by
 * drifting toward the followed unit, and then RotateCamera places the camera behind it; while a
 * screen shake runs, LateUpdate does nothing. Unit lookups need the parent's GameUnitRenderer and
 * the PlayerData delivered by CreateQuestEvent.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioListener))]
[RequireComponent(typeof(Camera))]
public class FollowUnitCamera : MonoBehaviour
{
	public Vector3 offset = new Vector3(0f, 16f, -19f);
	public Vector3 direction = new Vector3(45, 0, 0);
	public float speed = 0.1f;

	// Unit that the camera follows
	private UnitEntity followUnit = null;
	// The unit it was following before it got overridden
	private UnitEntity prevUnit = null;

	// The target is the camera facing direction
	public Transform target;
	
	// Correct starting viewing angle, for initialization purposes
	private float xDeg = 0.0f;
	private float yDeg = 0.0f;
	public float xDegNeutral = 0.0f;
	public float yDegNeutral = 45.0f;

	// Camera zooming (to keep track of what the actual camera does)
	private float currentDistance;
    private float desiredDistance;

    // Rotation (rotations to keep track of what the actual camera does)
    private Quaternion currentRotation;
    private Quaternion desiredRotation;
    private Quaternion rotation;
    private Vector3 position;
	
	// Zooming properties
	public float minDistance = 12.0f;
	public float maxDistance = 29.0f;
	public float distance = 29f;
	
	// Rotation properties
	public float xSpeed = 50.0f;
	public float ySpeed = 50.0f;
	public int yMinLimit = 15;
	public int yMaxLimit = 55;
	public int xMinLimit = -35;
	public int xMaxLimit = 35;

	public int zoomRate = 20;
	public float panSpeed = 0.3f;
	public float zoomDampening = 5.0f;

	private bool shouldCameraDriftBack = true;
	private bool hasCameraInitialized = false;
	private bool isCameraRotating = false;
	private bool inOverride = false;

	/// <summary>
	/// Set by EditorFlyCamera and consumed and cleared in the next LateUpdate, so each call moves
	/// the target for one frame only.
	/// </summary>
	private Vector3 flyMove = Vector3.zero;

	// Manipulate this to change whether the camera is inverted
	// Default mouse configuration is looking left to move right, looking down to move up
	// (e.g. mouse moves camera in opposite direction)
	private float lookDirection = 1;
	/// <summary>
	/// Added to the followed unit's position to get the look point, so the target sits three units
	/// below the unit.
	/// </summary>
	Vector3 screenOffset = new Vector3(0, -3.0f, 0);
		
	private Camera mainCam;
	private float xSpeedMultiplier = 2.5f;

	// Camera system that new objects are parented to 
	private static GameObject cameraTargetObject;
	/// <summary>
	/// Only carries a yaw-only rotation so fly movement can be translated relative to the camera's
	/// facing; Awake creates a new one on every call.
	/// </summary>
	private static GameObject cameraTranslateObject;

	private PlayerData playerData;
	/// <summary>
	/// Cleared at the start of each unshaken LateUpdate and set again only while the target is
	/// still drifting; WaitForTransition polls it.
	/// </summary>
	private bool inTransition;
		
	public void Awake ()
	{	
		tag = "MainCamera";
		mainCam = GetComponent<Camera>();

		// Outside map edit mode the camera starts rendering nothing until a ShowHUDEvent restores
		// the mask.
		if (TelneRenMain.Instance.editMode == TelneRenMain.EditMode.EditMap)
			InitCullingMask();
		else
			mainCam.cullingMask = 0;
		mainCam.depth = -1;
		mainCam.fieldOfView = 49f;
			
		// The camera's own listener is disabled; audio is heard from the listener placed under the
		// shared target object instead.
		AudioListener audioListener = mainCam.GetComponent<AudioListener>();
		audioListener.enabled = false;

		// The target object is static, so it is created once and reused by later instances.
		if(!cameraTargetObject)
		{
			cameraTargetObject = new GameObject("Camera Target Object");
			cameraTargetObject.transform.position = new Vector3(0.0f, 0.0f, 0.0f);
			
			GameObject originAudio = new GameObject("Camera Target Audio Object");
			originAudio.transform.parent = cameraTargetObject.transform;
			// Places the listener ten units behind the target along its local z axis.
			originAudio.transform.localPosition = new Vector3(0, 0, -10);
			originAudio.AddComponent<AudioListener>();
		}

		cameraTranslateObject = new GameObject("cameraTranslateObject");

        // Horizontal rotation is faster on Windows: the default xSpeed of 50 becomes 125.
        if(SystemInfo.operatingSystem.StartsWith("Win"))
            xSpeed *= xSpeedMultiplier;

        isShaking = false;
	}
	
	// Listen for events
	public void OnEnable()
	{
		EventManager evtMgr = EventManager.Instance;
		evtMgr.AddListener<SelectUnitEvent>(OnSelectUnit);
		evtMgr.AddListener<MoveCameraOnUnitEvent>(OnMoveCameraOnUnit);
		evtMgr.AddListener<ActionStartEvent>(OnActionStart);
		evtMgr.AddListener<ActionFinishEvent>(OnActionFinish);
		evtMgr.AddListener<UnitAttackEvent>(OnUnitAttack);
		evtMgr.AddListener<UnitMoveEvent>(OnUnitMove);
		evtMgr.AddListener<UnitDestroyEvent>(OnUnitDestroy);
		evtMgr.AddListener<CameraTargetEvent>(OnCameraTarget);
		evtMgr.AddListener<CameraResumeEvent>(OnCameraResume);
		evtMgr.AddListener<CreateQuestEvent>(OnCreateQuest);
		evtMgr.AddListener<DestroyQuestEvent>(OnDestroyQuest);
        evtMgr.AddListener<ScreenShakeEvent>(OnScreenShake);
		evtMgr.AddListener<ShowHUDEvent>(OnShowHUD);
	}
	
	// Stop listening for events
	public void OnDisable()
	{
		EventManager evtMgr = EventManager.Instance;
		evtMgr.RemoveListener<SelectUnitEvent>(OnSelectUnit);
		evtMgr.RemoveListener<MoveCameraOnUnitEvent>(OnMoveCameraOnUnit);
		evtMgr.RemoveListener<ActionStartEvent>(OnActionStart);
		evtMgr.RemoveListener<ActionFinishEvent>(OnActionFinish);
		evtMgr.RemoveListener<UnitAttackEvent>(OnUnitAttack);
		evtMgr.RemoveListener<UnitMoveEvent>(OnUnitMove);
		evtMgr.RemoveListener<UnitDestroyEvent>(OnUnitDestroy);
		evtMgr.RemoveListener<CameraTargetEvent>(OnCameraTarget);
		evtMgr.RemoveListener<CameraResumeEvent>(OnCameraResume);
		evtMgr.RemoveListener<CreateQuestEvent>(OnCreateQuest);
		evtMgr.RemoveListener<DestroyQuestEvent>(OnDestroyQuest);
        evtMgr.RemoveListener<ScreenShakeEvent>(OnScreenShake);
		evtMgr.RemoveListener<ShowHUDEvent>(OnShowHUD);
	}

	public void Start ()
	{
		transform.position = offset;
		transform.eulerAngles = direction;
	}

	public void LateUpdate ()
	{
        // While a shake plays, this script neither moves nor rotates the camera.
        if (!isShaking)
        {
            inTransition = false;

            if (!hasCameraInitialized)
                CameraInit();

            // Fly input takes priority over following; the follow drift resumes on the next frame
            // without fly input.
            if (flyMove != Vector3.zero)
            {
                // fly cam movement
                Quaternion heading = mainCam.transform.rotation;
                // Zeroing the x and z quaternion components keeps only rotation about the vertical
                // axis, so fly input moves the target along the ground relative to where the
                // camera faces.
                heading.x = heading.z = 0;

                cameraTranslateObject.transform.rotation = heading;
                cameraTargetObject.transform.Translate(flyMove, cameraTranslateObject.transform);
                flyMove = Vector3.zero;
            }
            else if (followUnit != null && shouldCameraDriftBack)
            {
                Vector3 toTarget = followUnit.transform.position + screenOffset - cameraTargetObject.transform.position;
                // If distance between target and camera angle is nearly 0, just snap target to be the same.
                if (Vector3.Distance(toTarget, Vector3.zero) >= 0.05f)
                {
                    // Moves a fixed fraction of the remaining gap each frame: with speed 0.1 and a
                    // gap of 10, the target moves 1 unit, then 0.9, easing in until the gap drops
                    // below 0.05 and it snaps.
                    cameraTargetObject.transform.position += toTarget * speed;
                    inTransition = true;
                }
                else
                {
                    cameraTargetObject.transform.position = followUnit.transform.position + screenOffset;
                }

            }

            // Runs on every unshaken frame, even with no followed unit, so rotation and distance
            // keep easing toward their desired values.
            RotateCamera();
        }
	}

	private void InitCullingMask ()
	{
		// Renders every layer except the one named NGUI.
		mainCam.cullingMask = ~(1 << LayerMask.NameToLayer("NGUI"));
	}

	public void EditorFlyCamera(Vector2 move)
	{
		// Horizontal input maps to x and vertical input to z, leaving height unchanged.
		flyMove = new Vector3(move.x, 0, move.y);
	}

    private void OnShowHUD(ShowHUDEvent evt)
	{
		InitCullingMask();
	}

	private void OnSelectUnit(SelectUnitEvent evt)
	{
		// Unit lookups go through the GameUnitRenderer on this camera's parent, and playerData
		// must already have been set by OnCreateQuest; only units of human players are followed.
		GameUnitRenderer unitRenderer = transform.parent.GetComponent<GameUnitRenderer>();
		UnitEntity gameUnitToFollow = unitRenderer.FindUnitEntityByID(evt.unitID);
		
		if(gameUnitToFollow && playerData.GetPlayerByID(gameUnitToFollow.Unit.playerID).type == Player.Type.Human)
		{
			// During an override the selection is only remembered, for when CameraResume restores
			// it.
			if(inOverride)
				prevUnit = gameUnitToFollow;
			else
			{
				// If this is the first unit that camera follows, place the camera automatically on the spot
				// (it will not have the drift behavior)
				if(followUnit == null)
				{
					cameraTargetObject.transform.position = gameUnitToFollow.transform.position + screenOffset;
				}
				followUnit = gameUnitToFollow;
			}
		}
	}

	private void OnUnitDestroy (UnitDestroyEvent evt)
	{
		// If the followed unit is destroyed, the camera falls back to prevUnit, which is null when
		// no override was active, and any override ends.
		if (followUnit != null && followUnit.Unit.id == evt.unitID)
		{
			followUnit = prevUnit;
			inOverride = false;
		}
	}

	/// <summary>
	/// Snaps the target straight onto the followed unit without drifting; does nothing when no unit
	/// is followed.
	/// </summary>
	private void OnMoveCameraOnUnit (MoveCameraOnUnitEvent evt) // This event is called from QuestPlayer
	{
		// Force camera to move onto the current unit
		if (followUnit != null)
			cameraTargetObject.transform.position = followUnit.transform.position + screenOffset;
	}
	
	
	// Basically the same as selecting but without the check to see if camera could possibly start target empty
	private void OnActionStart(ActionStartEvent evt)
	{
		// Same selection rules as OnSelectUnit but without the first-unit snap, so the camera
		// always drifts to the acting unit.
		GameUnitRenderer unitRenderer = transform.parent.GetComponent<GameUnitRenderer>();
		UnitEntity gameUnitToFollow = unitRenderer.FindUnitEntityByID(evt.unitID);
		
		if(gameUnitToFollow && playerData.GetPlayerByID(gameUnitToFollow.Unit.playerID).type == Player.Type.Human)
		{
			if(inOverride)
				prevUnit = gameUnitToFollow;
			else
				followUnit = gameUnitToFollow;
		}
	}
	
	
	private void OnActionFinish(ActionFinishEvent evt)
	{
	}
	
	
	// Occurs after the move action
	// Switch camera to the attacked unit (if it belongs to a human player)
	private void OnUnitAttack (UnitAttackEvent evt)
	{
		GameUnitRenderer unitRenderer = transform.parent.GetComponent<GameUnitRenderer>();
		UnitEntity target = unitRenderer.FindUnitEntityByID(evt.targetID);


		// An attack switches the camera to the attacked unit only when that unit belongs to a
		// human player.
		if (target && playerData.GetPlayerByID(target.Unit.playerID).type == Player.Type.Human) {
			if(inOverride)
				prevUnit = target;
			else
				followUnit = target;
		}
	}
	
	
	// Occurs for every unit that moves
	private void OnUnitMove(UnitMoveEvent evt)
	{
		// If the moving unit is not a human's, follow the closest human unit
		GameUnitRenderer unitRenderer = transform.parent.GetComponent<GameUnitRenderer>();
		UnitEntity actionUnit = unitRenderer.FindUnitEntityByID(evt.unitID);	

		// Only non-human movers trigger this; the camera then follows whichever human unit is
		// closest to the mover, if there is one.
		if (actionUnit && playerData.GetPlayerByID(actionUnit.Unit.playerID).type != Player.Type.Human) {
			UnitEntity closestUnit = unitRenderer.FindClosestUnitEntity(actionUnit.gameObject.transform.position, Player.Type.Human); 
			if(closestUnit)
			{
				if(inOverride)
					prevUnit = closestUnit;
				else
					followUnit = closestUnit;
			}
		}
	}
	
	private void OnCameraTarget(CameraTargetEvent evt)
	{
        GameUnitRenderer unitRenderer = transform.parent.GetComponent<GameUnitRenderer>();
        UnitEntity unitEnt = unitRenderer.FindUnitEntityByID(evt.unitID);
		EventManager evtMgr = EventManager.Instance;
		// Engine updates stay blocked until the whole sequence ends, that is, after startDelay,
		// the drift to the new unit and endDelay.
		evtMgr.SendEvent(new BlockEngineUpdateEvent());

		BatchAction actions = new BatchAction();
		actions.Append(Action.WaitSeconds(evt.startDelay));
		actions.Append(new Action.ActionFunction( () =>
		{
			// prevUnit is captured only on the first override, so chained CameraTarget events
			// still resume to the unit followed before any of them.
			if(!inOverride)
			{
				inOverride = true;
				prevUnit = followUnit;
			}
			followUnit = unitEnt;
		}));
		// Waits until LateUpdate stops drifting toward the new unit.
		actions.Append(WaitForTransition());
		actions.Append(Action.WaitSeconds(evt.endDelay));
		actions.Append(new Action.ActionFunction( () =>
		{
			evtMgr.SendEvent(new UnblockEngineUpdateEvent());
		}));
		StartCoroutine(actions);
	}

	private void OnCameraResume(CameraResumeEvent evt)
	{
		EventManager evtMgr = EventManager.Instance;
		evtMgr.SendEvent(new BlockEngineUpdateEvent());

		BatchAction actions = new BatchAction();
		actions.Append(Action.WaitSeconds(evt.startDelay));
		actions.Append(new Action.ActionFunction( () =>
		{
			// Restores the remembered unit and clears it; the same wait-and-unblock steps then run
			// as in OnCameraTarget.
			followUnit = prevUnit;
			prevUnit = null;
			inOverride = false;
		}));
		actions.Append(WaitForTransition());
		actions.Append(Action.WaitSeconds(evt.endDelay));
		actions.Append(new Action.ActionFunction( () =>
		{
			evtMgr.SendEvent(new UnblockEngineUpdateEvent());
		}));
		StartCoroutine(actions);
	}

    private void OnCreateQuest(CreateQuestEvent evt)
    {
		// Needed by every handler that checks a unit's player type.
		playerData = evt.quest.playerData;
    }

    private void OnDestroyQuest(DestroyQuestEvent evt)
    {
		playerData = null;
    }

	// Initialize camera to be in the right position
	private void CameraInit()
	{
		// Called from the first LateUpdate. The target is moved onto the followed unit's position
		// without screenOffset, or left where it is when no unit is followed.
		Transform followTransform;
		if(followUnit != null)
		{
			followTransform = followUnit.transform;
		}
		else
		{
			followTransform = cameraTargetObject.transform;
		}
		currentDistance = distance;
		desiredDistance = distance;
		position = transform.position;
		rotation = transform.rotation;
		currentRotation = transform.rotation;
		desiredRotation = transform.rotation;
		// Vector3.Angle is unsigned, so both values start between 0 and 180 degrees; with the
		// (45,0,0) orientation set in Start, xDeg is 0 and yDeg is 45.
		xDeg = Vector3.Angle(Vector3.right, transform.right);
		yDeg = Vector3.Angle(Vector3.up, transform.up);
		cameraTargetObject.transform.position = followTransform.position;
		
		hasCameraInitialized = true; // Make sure not to re-initialize the camera later
		RotateCamera ();
		ZoomCamera ();
	}
	
	// Bound angle 
	float ClampAngle(float angle,float min,float max){
		// Wraps only once and then clamps: 370 with limits -35..35 becomes 10, while -400 becomes
		// -40 and clamps to -35.
		if (angle < -360)
			angle += 360;
		if (angle > 360)
			angle -= 360;
		return Mathf.Clamp (angle, min, max);
	}

	// Rotate to some angle based on user input
	public void RotateCamera()
	{
		if(isCameraRotating)
		{
			// Mouse input only counts while IsRotating(true) is in effect; lookDirection flips the
			// horizontal sign.
			xDeg += Input.GetAxis("Mouse X") * xSpeed * 0.02f * lookDirection;
			yDeg -= Input.GetAxis("Mouse Y") * ySpeed * 0.02f;
		}
		
		// xDeg (yaw) and yDeg (pitch) are clamped every frame even without input, so limits
		// changed by SetCameraDriftMode take effect at once.
		yDeg = ClampAngle(yDeg, yMinLimit, yMaxLimit);
		xDeg = ClampAngle(xDeg, xMinLimit, xMaxLimit);
		desiredRotation = Quaternion.Euler(yDeg, xDeg, 0);
		
		
		currentRotation = transform.rotation;
		
		// Eases a fraction of the way each frame: with a 0.02 s frame and a zoomDampening of 5, t
		// is 0.1.
		rotation = Quaternion.Lerp(currentRotation, desiredRotation, Time.deltaTime * zoomDampening);
		transform.rotation = rotation;

		desiredDistance = Mathf.Clamp(desiredDistance, minDistance, maxDistance);
        currentDistance = Mathf.Lerp(currentDistance, desiredDistance, Time.deltaTime * zoomDampening);
        	
		// Places the camera currentDistance units back along its viewing direction from the
		// target, so it keeps looking at the target.
		position = cameraTargetObject.transform.position - (rotation * Vector3.forward * currentDistance);
		
		transform.position = position;

	}

	// Zoom function
	public void ZoomCamera()
	{

		// The zoom step scales with the current distance: a scroll of 0.1 over a 0.02 s frame with
		// zoomRate 20 at distance 29 subtracts 1.16, giving 27.84, which is then clamped to the
		// 12..29 range.
		desiredDistance -= Input.GetAxisRaw ("Mouse ScrollWheel") * Time.deltaTime * zoomRate * Mathf.Abs (desiredDistance);
        desiredDistance = Mathf.Clamp(desiredDistance, minDistance, maxDistance);

        currentDistance = Mathf.Lerp(currentDistance, desiredDistance, Time.deltaTime * zoomDampening);
        	
		position = cameraTargetObject.transform.position - (rotation * Vector3.forward * currentDistance);
		
		transform.position = position; 
	}

	public void IsRotating(bool isRotating)
	{
		isCameraRotating = isRotating;
	}
	
	public void SetCameraDriftMode(bool drift)
	{
		// Drift mode limits yaw to ±35, raises the pitch minimum to 45 and resets zoom to
		// maxDistance; free mode allows a full turn and pitch down to 10. In either case, an
		// InputManager found in the scene is switched to movie mode.
		shouldCameraDriftBack = drift;
		
		if(shouldCameraDriftBack)
		{
			xMinLimit = -35;
			xMaxLimit = 35;
			yMinLimit = 45;

			distance = maxDistance;
			desiredDistance = maxDistance;
		}
		else
		{
			xMinLimit = -360;
			xMaxLimit = 360;
			yMinLimit = 10;
		}
		InputManager inputManager = FindObjectOfType(typeof(InputManager)) as InputManager;
		if (inputManager != null) {
						inputManager.SetMovieMode ();
				}
	}
	
	public void ToggleCameraDriftMode()
	{
		// Flipping here and then passing the new value lets SetCameraDriftMode apply the matching
		// limits.
		shouldCameraDriftBack = !shouldCameraDriftBack;	
		SetCameraDriftMode(shouldCameraDriftBack);
	}
	
	public bool ShouldDriftBack
	{
		get
		{
			return shouldCameraDriftBack;
		}
	}
	
	// Switch the direction of looking when mouse moves
	public void ToggleLookDirection()
	{
		lookDirection = -lookDirection;
	}

	private IEnumerator WaitForTransition()
	{
		// The do-while yields at least one frame, so LateUpdate can recompute inTransition for the
		// new target before it is checked.
		do
		{
			yield return null;
		}
		while (inTransition);
	}
	#region screen shake event handling

    private void OnScreenShake(ScreenShakeEvent evt)
    {
        EventManager evtMgr = EventManager.Instance;
        // Only a waiting shake blocks engine updates; a waiting shake also starts when one is
        // already running, while a non-waiting one is skipped in that case.
        if (evt.waitFinish)
            evtMgr.SendEvent(new BlockEngineUpdateEvent());

        BatchAction actions = new BatchAction();
        actions.Append(Action.WaitSeconds(evt.startDelay));
        actions.Append(new Action.ActionFunction(() =>
        {
            if (evt.waitFinish || !isShaking)
            {
                isShaking = true;
                // iTween sends OnCompleteShakeCamera to the camera object when the shake ends,
                // which clears isShaking and lets LateUpdate run again.
                iTween.ShakePosition(mainCam.gameObject, iTween.Hash("amount", evt.amount, "islocal", true, "time",
                                evt.duration, "oncomplete", "OnCompleteShakeCamera"));
            }
        }));
        // Unblocking comes after startDelay plus endDelay, regardless of the shake's own duration.
        actions.Append(Action.WaitSeconds(evt.endDelay));
        if (evt.waitFinish)
        {
            actions.Append(new Action.ActionFunction(() =>
            {
                evtMgr.SendEvent(new UnblockEngineUpdateEvent());
            }));
        }
        StartCoroutine(actions);
    }

    private bool isShaking;

    private void OnCompleteShakeCamera()
    {
        isShaking = false;
    }

    #endregion

	/// <summary>
	/// Returns the world position the camera orbits and looks at.
	/// </summary>
	public Vector3 GetTarget ()
	{
		return cameraTargetObject.transform.position;
	}
}
