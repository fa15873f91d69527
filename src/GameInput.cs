/*
 * Scene-wide input hub: Awake finds the on-screen controls by object name and publishes itself as
 * Instance, and static methods then answer gameplay queries from Unity Input axes and buttons,
 * each paired with a second "2" binding, or toggle those controls through Instance. One-finger
 * EasyTouch swipes that start off the move joystick accumulate into rotationCumul, scaled by a
 * per-device screen factor and the stored sensitivity. PlayerPrefs settings set sensitivity, Y
 * inversion and whether the joystick sits left or right, which mirrors the whole button layout.
 * Update derives the run flag each frame from the vertical move axis.
 */
using UnityEngine;

public class GameInput : MonoBehaviour {
	
	/// <summary>
	/// Selects the on-screen change buttons in GetChangeDown and GetChangeLeftDown; when false,
	/// those queries always return false.
	/// </summary>
	public static bool USE_MOBILE_INPUT = true;
	public static bool ENABLE_AUTOSHOOT;
	
	[System.Serializable]
	public class UIWeaponIcon
	{
		public string	weaponName;
		public Texture	texture;
	}
	
	/// <summary>
	/// Searched by exact weaponName in OnPlayerWeaponChange; the first matching entry supplies the
	/// reload button textures.
	/// </summary>
	public UIWeaponIcon[] weaponIcons;
	
	private AimButton			AimButton;
	private EasyButton			AimEasyButton;
	private Rect				AimButtonRect;	
	private JumpButton 			JumpButton;
	private EasyButton			JumpEasyButton;
	private Rect				JumpButtonRect;
	private ActivateButton		ActivateButton;
	private EasyButton			ActivateEasyButton;
	private Rect				ActivateButtonRect;
	private ChangeButton		ChangeButton;
	private EasyButton			ChangeEasyButton;
	private ChangeLeftButton	ChangeLeftButton;
	private EasyButton 			ChangeLeftEasyButton;
	private EasyButton			WeapBackgroundTextureButton;
	private ReloadButton		ReloadButton;
	private EasyButton			ReloadEasyButton;
	public bool					weaponHasReload = false;
	private MoveJoystick		MoveJoystick;
	private EasyJoystick		MoveEasyJoystick;
	private Rect				MoveJoystickRect;
	private CrouchButton		CrouchButton;
	private EasyButton			CrouchEasyButton;
	private StandupButton		StandupButton;
	private EasyButton			StandupEasyButton;
	
	private bool 	rotationResetX = false;
	private bool 	rotationResetY = false;
	
	/// <summary>
	/// Set by Awake. The guarded static members do nothing or return false while it is null, but
	/// the rotate-axis and change queries read it unguarded.
	/// </summary>
	public static GameInput		Instance;
	private bool				run;
	private float				runTimer;
	private bool				mogaConnected;
	private bool				m_invertYAxis;
	
	/// <summary>
	/// Running sum of the claimed finger's swipe deltas, already scaled; cleared by ResetInputData
	/// or per axis through the reset flags.
	/// </summary>
	private Vector2				rotationCumul = new Vector2(0.0f, 0.0f);
	public float				rotateSensitivity = 0.5f;
	private float				screenFactor = 1f;
	
	private bool				isSwiping;
	public static bool 			CameraControlEnabled = false;
	private bool				canSwipe = true;
	private bool				m_joystickLeft = true;
	/// <summary>
	/// Finger index that owns the current camera swipe; -2 means no finger has claimed it.
	/// </summary>
	private int					swipeGestureIndex = -2;
	
	/// <summary>
	/// Scales swipe speed by physical screen size: diagonal inches divided by 6, and only results
	/// above 1 are squared and capped at 2. Example: 1920x1080 at 400 dpi gives 4.8 by 2.7 inches,
	/// a diagonal of about 5.51 and a factor of about 0.92, left as is; 2048x1536 at 264 dpi gives
	/// about 9.70 inches and 1.62, which squares to 2.61 and is clamped to 2. On other platforms
	/// the factor stays 1.
	/// </summary>
	void CalculateScreenFactor()
	{
		if (Application.platform == RuntimePlatform.Android || Application.platform == RuntimePlatform.IPhonePlayer)
		{
			float width = (float)Screen.width / Screen.dpi;
			float height = (float)Screen.height / Screen.dpi;
			float diagonal = Mathf.Sqrt(Mathf.Pow(width, 2f) + Mathf.Pow(height, 2f));
			screenFactor = diagonal / 6f;
			
			if (screenFactor > 1f)
			{
				screenFactor = screenFactor * screenFactor;
				screenFactor = Mathf.Clamp(screenFactor, 0.25f, 2f);
			}
		}
	}
	
	/// <summary>
	/// Looks up each control by GameObject name, taking both its gameplay component and its
	/// EasyButton or EasyJoystick. GameObject.Find sees only active objects, so every named control
	/// must be active when Awake runs; a missing one throws here.
	/// </summary>
	void Awake()
	{
		Instance = this;
		JumpButton = GameObject.Find("JumpButton").GetComponent<JumpButton>();
		JumpEasyButton = GameObject.Find("JumpButton").GetComponent<EasyButton>();
		AimButton = GameObject.Find("AimButton").GetComponent<AimButton>();
		AimEasyButton = GameObject.Find("AimButton").GetComponent<EasyButton>();
		ActivateButton = GameObject.Find("ActivateButton").GetComponent<ActivateButton>();
		ActivateEasyButton = GameObject.Find("ActivateButton").GetComponent<EasyButton>();
		ChangeButton = GameObject.Find("ChangeButton").GetComponent<ChangeButton>();
		ChangeEasyButton = GameObject.Find("ChangeButton").GetComponent<EasyButton>();
		ChangeLeftButton = GameObject.Find("ChangeLeftButton").GetComponent<ChangeLeftButton>();
		ChangeLeftEasyButton = GameObject.Find("ChangeLeftButton").GetComponent<EasyButton>();
		WeapBackgroundTextureButton = GameObject.Find("WeapBackgroundTexture").GetComponent<EasyButton>();
		ReloadButton = GameObject.Find("ReloadButton").GetComponent<ReloadButton>();
		ReloadEasyButton = GameObject.Find("ReloadButton").GetComponent<EasyButton>();
		MoveJoystick = GameObject.Find("MoveJoystick").GetComponent<MoveJoystick>();
		MoveEasyJoystick = GameObject.Find("MoveJoystick").GetComponent<EasyJoystick>();
		CrouchButton = GameObject.Find("CrouchButton").GetComponent<CrouchButton>();
		CrouchEasyButton = GameObject.Find("CrouchButton").GetComponent<EasyButton>();
		StandupButton = GameObject.Find("StandupButton").GetComponent<StandupButton>();
		StandupEasyButton = GameObject.Find("StandupButton").GetComponent<EasyButton>();
		
		CalculateScreenFactor();
		
		RefreshSensitivity();
	}
	
	/// <summary>
	/// Can be called again after the preference changes. Without a saved key the current value (0.5
	/// by default) is kept, and anything below 0.01, including negatives, is raised to 0.01, since
	/// zero or a negative value would stop or invert every swipe rotation.
	/// </summary>
	public void RefreshSensitivity()
	{
		if (PlayerPrefs.HasKey("Sensitivity"))
		{
			rotateSensitivity = PlayerPrefs.GetFloat("Sensitivity");
		}
		
		if (rotateSensitivity < 0.01f)
			rotateSensitivity = 0.01f;
	}	
	
	/// <summary>
	/// Swipe handlers are attached only while the component is enabled; OnDestroy repeats the
	/// removal.
	/// </summary>
	void OnEnable()
	{
		SubscribeEvent();
	}
	
	void OnDisable()
	{
		UnsubscribeEvent();
	}
	
	void OnDestroy()
	{
		UnsubscribeEvent();
	}

	// Use this for initialization
	void Start () 
	{
		EasyTouch.SetStationnaryTolerance(1.0f);
		
		JumpButtonRect = JumpEasyButton.GetButtonRect();
		AimButtonRect = AimEasyButton.GetButtonRect();
		ActivateButtonRect = ActivateEasyButton.GetButtonRect();	
		mogaConnected = false;
		
		// Both crouch controls start hidden until SetCrouchStandButtons shows one. This must
		// follow Awake's Find calls, which cannot locate inactive objects.
		CrouchButton.gameObject.SetActive(false);
		StandupButton.gameObject.SetActive(false);
		
		// Forced so the layout is applied even when the stored side matches the default, left.
		RefreshJoystickPosition(true);
		
		// DelayStart sets the same EasyTouch tolerance again 0.1 s later.
		Invoke("DelayStart", 0.1f);
		
		m_invertYAxis = false;
		
		// A stored value above 0 inverts the Y rotate axis; without the key, Y stays normal.
		if (PlayerPrefs.HasKey("InvertYAxis"))
		{
			m_invertYAxis = (PlayerPrefs.GetInt("InvertYAxis", 1) > 0);
		}
	}
	
	void DelayStart()
	{
		EasyTouch.SetStationnaryTolerance(1.0f);
	}
	
	/// <summary>
	/// Reapplies the layout only when the JoystickLeft preference differs from the last applied
	/// side, or when forced. With the joystick on the left, aim, jump and activate sit at the lower
	/// right with negative x offsets; otherwise each anchor and x offset is mirrored. Crouch and
	/// standup share one spot, (10,-10) from the lower left or (-240,-10) from the lower right.
	/// </summary>
	public void RefreshJoystickPosition(bool forceUpdate = false)
	{
		bool joystickLeft = true;
		
		if (PlayerPrefs.HasKey("JoystickLeft"))
		{
			joystickLeft = (PlayerPrefs.GetInt("JoystickLeft", 1) > 0);
		}
		
		if (m_joystickLeft != joystickLeft || forceUpdate)
		{
			m_joystickLeft = joystickLeft;
			
			if (m_joystickLeft)
			{
				AimEasyButton.Anchor = EasyButton.ButtonAnchor.LowerRight;
				AimEasyButton.Offset = new Vector2(-40, -210);
				
				JumpEasyButton.Anchor = EasyButton.ButtonAnchor.LowerRight;
				JumpEasyButton.Offset = new Vector2(-40, -310);
				
				ActivateEasyButton.Anchor = EasyButton.ButtonAnchor.LowerRight;
				ActivateEasyButton.Offset = new Vector2(-50, -50);
				
				MoveEasyJoystick.JoyAnchor = EasyJoystick.JoystickAnchor.LowerLeft;
				MoveEasyJoystick.JoystickPositionOffset = new Vector2(25, -20);
				
				CrouchEasyButton.Anchor = EasyButton.ButtonAnchor.LowerLeft;
				CrouchEasyButton.Offset = new Vector2(10, -10);
				
				StandupEasyButton.Anchor = EasyButton.ButtonAnchor.LowerLeft;
				StandupEasyButton.Offset = new Vector2(10, -10);
			}
			else
			{
				AimEasyButton.Anchor = EasyButton.ButtonAnchor.LowerLeft;
				AimEasyButton.Offset = new Vector2(40, -210);
				
				JumpEasyButton.Anchor = EasyButton.ButtonAnchor.LowerLeft;
				JumpEasyButton.Offset = new Vector2(40, -310);
				
				ActivateEasyButton.Anchor = EasyButton.ButtonAnchor.LowerLeft;
				ActivateEasyButton.Offset = new Vector2(50, -50);
				
				MoveEasyJoystick.JoyAnchor = EasyJoystick.JoystickAnchor.LowerRight;
				MoveEasyJoystick.JoystickPositionOffset = new Vector2(-25, -20);
				
				CrouchEasyButton.Anchor = EasyButton.ButtonAnchor.LowerRight;
				CrouchEasyButton.Offset = new Vector2(-240, -10);
				
				StandupEasyButton.Anchor = EasyButton.ButtonAnchor.LowerRight;	
				StandupEasyButton.Offset = new Vector2(-240, -10);
			}
		}
	}
	
	// Update is called once per frame
	void Update () 
	{
		RefreshRotationReset();
		
		// Run needs the summed vertical axis above 0.9, so forward almost fully held, and is never
		// set during SURVIVE missions; any frame that fails the test clears both run and runTimer.
		if (GetMoveAxisVertical() > 0.9f && GlobalManager.Instance.missions.GetCurrentMissionType() != MissionsManager.MissionType.SURVIVE)
		{
			runTimer += Time.deltaTime;
			run = true;
		}
		else
		{
			run = false;
			runTimer = 0.0f;
		}
	}
	
	void OnGUI()
	{
	
	}
	
	#region Subscription/Unsubscription
	void SubscribeEvent()
	{
		EasyTouch.On_SwipeStart += On_SwipeStart; EasyTouch.On_Swipe += On_Swipe; EasyTouch.On_SwipeEnd += On_SwipeEnd;
	}
	
	void UnsubscribeEvent()
	{
		EasyTouch.On_SwipeStart -= On_SwipeStart; EasyTouch.On_Swipe -= On_Swipe; EasyTouch.On_SwipeEnd -= On_SwipeEnd;
	}
	#endregion
	
	/// <summary>
	/// Claims the swipe for the camera only if it starts on no picked object, swiping is allowed
	/// and the game is not paused (timeScale 0). A finger is taken when none is claimed or when it
	/// is the only touch, and only if the joystick is hidden or the touch lies outside it, so
	/// steering the joystick does not turn the camera.
	/// </summary>
	void On_SwipeStart(Gesture gesture)
	{
		if (gesture.pickObject == null && canSwipe && Time.timeScale > 0.0f)
		{		
			if (swipeGestureIndex == -2 || EasyTouch.GetTouchCount() == 1)
			{
				if (!MoveJoystick.gameObject.activeInHierarchy || !MoveEasyJoystick.TestPoint(gesture.position))
				{
					swipeGestureIndex = gesture.fingerIndex;
					
					isSwiping = true;
				}
			}
		}
	}
	
	void On_Swipe(Gesture gesture)
	{
		RefreshRotationReset();
		
		// Only the claimed finger adds rotation. Example: a delta of (10, -4) with sensitivity 0.5
		// and screen factor 2 adds (10, -4).
		if (gesture.pickObject == null && canSwipe && Time.timeScale > 0.0f && swipeGestureIndex == gesture.fingerIndex)
		{		
			rotationCumul += gesture.deltaPosition * rotateSensitivity * screenFactor;
		}
	}
	
	/// <summary>
	/// Not gated by canSwipe or timeScale, so a swipe claimed before disabling or pausing still
	/// releases its finger.
	/// </summary>
	void On_SwipeEnd(Gesture gesture)
	{
		if(gesture.fingerIndex == swipeGestureIndex)
		{
			swipeGestureIndex = -2;
			
			isSwiping = false;
		}
	}
	
	/// <summary>
	/// Each set flag zeroes one component of rotationCumul and clears itself; with both flags set,
	/// the whole vector is zeroed.
	/// </summary>
	void RefreshRotationReset()
	{
		if (rotationResetX && rotationResetY)
		{
			rotationCumul = new Vector2(0.0f, 0.0f);
			rotationResetX = false;
			rotationResetY = false;
		}
		else if (rotationResetX)
		{
			rotationCumul = new Vector2(0.0f, Instance.rotationCumul.y);
			rotationResetX = false;
		}
		else if (rotationResetY)
		{
			rotationCumul = new Vector2(Instance.rotationCumul.x, 0.0f);
			rotationResetY = false;
		}
	}

	public static void ResetInputData()
	{
		if (Instance)
		{
			Instance.rotationCumul = new Vector2(0.0f, 0.0f);
			Instance.rotationResetX = false;
			Instance.rotationResetY = false;
		}
	}
	
	/// <summary>
	/// Sums the primary and secondary bindings, so the result can exceed 1 when both are held.
	/// </summary>
	public static float GetMoveAxisVertical()
	{
		return Input.GetAxis("Vertical") + Input.GetAxis("Vertical2");
	}
	
	public static float GetMoveAxisHorizontal()
	{
		return Input.GetAxis("Horizontal") + Input.GetAxis("Horizontal2");
	}
	
	/// <summary>
	/// Requires Instance. The primary mouse axis is scaled by 2.5 and the secondary by 2.0, both
	/// times sensitivity; example: Mouse X 0.4 at sensitivity 0.5 gives 0.4 x 0.5 x 2.5 = 0.5.
	/// </summary>
	public static float GetRotateAxisX()
	{
		float factor = 0.7f;
		float factor2 = 0.7f;

		factor = 2.5f;
		factor2 = 2.0f;
		return Input.GetAxis("Mouse X") * Instance.rotateSensitivity * factor + Input.GetAxis("Mouse X2") * Instance.rotateSensitivity * factor2;
	}
	
	public static float GetRotateAxisY()
	{
		float factor = 0.7f;
		float factor2 = 0.7f;

		factor = 2.5f;
		factor2 = 2.0f;

		// Inversion negates both factors, so both bindings flip together.
		if (Instance.m_invertYAxis)
		{	
			factor = -factor;
			factor2 = -factor2;
		}
		
		return Input.GetAxis("Mouse Y") * Instance.rotateSensitivity * factor + Input.GetAxis("Mouse Y2") * Instance.rotateSensitivity * factor2;
	}
	
	public static bool GetButtonJump()
	{
		return Input.GetButton("Jump") || Input.GetButton("Jump2");
	}
	
	public static bool GetButtonAim()
	{
		return Input.GetButton("Aim") || Input.GetButton("Aim2");
	}
	
	public static bool GetButtonReload()
	{
		return Input.GetButton("Reload") || Input.GetButton("Reload2");
	}
	
	public static float GetActivateAxis()
	{
		return Input.GetButton("Fire") || Input.GetButton("Fire2") ? 1f : 0f;
	}
	
	public static bool GetActivatePressed()
	{
		return Input.GetButton("Fire") || Input.GetButton("Fire2");
	}
	
	/// <summary>
	/// True only in the frame a fire button goes down, unlike GetActivatePressed, which stays true
	/// while the button is held.
	/// </summary>
	public static bool GetActivateDown()
	{
		return Input.GetButtonDown("Fire") || Input.GetButtonDown("Fire2");
	}

	/// <summary>
	/// Only the on-screen button is consulted; with mobile input off there is no other change
	/// source, so the result is false.
	/// </summary>
	public static bool GetChangeDown()
	{
		if (USE_MOBILE_INPUT)
			return Instance.ChangeButton.GetDown();
		
		return false;
	}

	public static bool GetChangeLeftDown()
	{
		if (USE_MOBILE_INPUT)
			return Instance.ChangeLeftButton.GetDown();

		return false;
	}
	
	public static bool GetReloadDown()
	{
		return Input.GetButtonDown("Reload") || Input.GetButtonDown("Reload2");
	}
	
	public static bool GetCrouchDown()
	{
		return Input.GetButtonDown("Crouch") || Input.GetButtonDown("Crouch2");
	}
	
	public static bool GetStandupDown()
	{
		return Input.GetButtonDown("Crouch") || Input.GetButtonDown("Crouch2");
	}
	
	/// <summary>
	/// Each Set...Enable method calls SetActive only when the requested state differs from
	/// activeInHierarchy, and does nothing without an instance or control.
	/// </summary>
	public static void SetMoveJoystickEnable(bool enable)
	{
		if (Instance && Instance.MoveJoystick != null && enable != Instance.MoveJoystick.gameObject.activeInHierarchy)
		{
			Instance.MoveJoystick.gameObject.SetActive(enable);
		}
	}
	
	public static void SetJumpButtonEnable(bool enable)
	{
		if (Instance && Instance.JumpButton != null && enable != Instance.JumpButton.gameObject.activeInHierarchy)
		{
			Instance.JumpButton.gameObject.SetActive(enable);
		}		
	}
	
	public static void SetAimButtonEnable(bool enable)
	{
		if (Instance && Instance.AimButton != null && enable != Instance.AimButton.gameObject.activeInHierarchy)
		{
			Instance.AimButton.gameObject.SetActive(enable);
		}		
	}
	
	public static void SetActivateButtonEnable(bool enable)
	{
		if (Instance && Instance.ActivateButton != null && enable != Instance.ActivateButton.gameObject.activeInHierarchy)
		{
			Instance.ActivateButton.gameObject.SetActive(enable);
		}
	}
	
	public static void SetChangeButtonEnable(bool enable)
	{
		if (Instance && Instance.ChangeButton != null && enable != Instance.ChangeButton.gameObject.activeInHierarchy)
		{
			Instance.ChangeButton.gameObject.SetActive(enable);
		}
	}

	/// <summary>
	/// The weapon background follows the left change button, but only when that button's own state
	/// changes.
	/// </summary>
	public static void SetChangeLeftButtonEnable(bool enable)
	{
		if (Instance && Instance.ChangeLeftButton != null && enable != Instance.ChangeLeftButton.gameObject.activeInHierarchy)
		{
			Instance.ChangeLeftButton.gameObject.SetActive(enable);
			Instance.WeapBackgroundTextureButton.gameObject.SetActive(enable);
		}
	}

	public static void SetReloadButtonEnable(bool enable)
	{
		if (Instance && Instance.ReloadButton != null && enable != Instance.ReloadButton.gameObject.activeInHierarchy)
		{
			Instance.ReloadButton.gameObject.SetActive(enable);
		}		
	}
	
	/// <summary>
	/// With enable set, exactly one control is shown: CrouchButton while isInCrouch, StandupButton
	/// otherwise; without it, both are hidden. Each SetActive call runs only when the state
	/// actually changes.
	/// </summary>
	public static void SetCrouchStandButtons(bool enable, bool isInCrouch)
	{
		if (Instance)
		{
			if (enable)
			{
				if (isInCrouch)
				{
					if (!Instance.CrouchButton.gameObject.activeInHierarchy)
					{
						Instance.CrouchButton.gameObject.SetActive(true);
					}
					
					if (Instance.StandupButton.gameObject.activeInHierarchy)
					{
						Instance.StandupButton.gameObject.SetActive(false);
					}
				}
				else
				{
					if (Instance.CrouchButton.gameObject.activeInHierarchy)
					{
						Instance.CrouchButton.gameObject.SetActive(false);
					}
					
					if (!Instance.StandupButton.gameObject.activeInHierarchy)
					{
						Instance.StandupButton.gameObject.SetActive(true);
					}					
				}
			}
			else
			{
				if (Instance.CrouchButton.gameObject.activeInHierarchy)
				{
					Instance.CrouchButton.gameObject.SetActive(false);
				}
				
				if (Instance.StandupButton.gameObject.activeInHierarchy)
				{
					Instance.StandupButton.gameObject.SetActive(false);
				}
			}
		}
	}
	
	/// <summary>
	/// Gates swipe start and swipe movement; a swipe end still clears a claimed finger.
	/// </summary>
	public static void SetCanSwipe(bool enable)
	{
		if (Instance && Instance.canSwipe != enable)
		{
			Instance.canSwipe = enable;
		}
	}

	public static bool GetRunInput()
	{
		if (Instance)
		{
			return Instance.run;
		}
		
		return false;
	}
	
	public static bool GetIsSwiping()
	{
		if (Instance)
		{
			return Instance.isSwiping;
		}
		
		return false;
	}
	
	public static bool GetMogaConnected()
	{
		return false;
	}
	
	/// <summary>
	/// Sets the reload button's normal and active textures from the first icon whose name matches.
	/// A texture that is not a Texture2D yields null, and no match leaves the textures unchanged.
	/// </summary>
	public static void OnPlayerWeaponChange(string weaponName)
	{
		if (Instance != null)
		{
			for (int i = 0; i < Instance.weaponIcons.Length; i++)
			{
				GameInput.UIWeaponIcon icon = Instance.weaponIcons[i];
				
				// Culture-sensitive comparison; a null weaponName in an icon entry throws here.
				if (icon.weaponName.CompareTo(weaponName) == 0)
				{
					Instance.ReloadEasyButton.NormalTexture = icon.texture as Texture2D;
					Instance.ReloadEasyButton.ActiveTexture = icon.texture as Texture2D;
				
					break;
				}
			}
		}
	}
}
