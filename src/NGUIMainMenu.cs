/*
 * Runs the main menu scene: one behaviour owns every menu panel, switches between them with the
 * SetPanel coroutine, and handles NGUI clicks by routing on the clicked button's parent name. It
 * also runs Photon matchmaking as a small state machine that Update polls each frame: connect,
 * join the lobby, list rooms, then join or create a room. Once a room is joined or a mission
 * starts, it loads the map scene. Player data lives in GlobalManager.Instance (profile, missions,
 * gifts, resources); panels read it when entered and write it back through SaveData after
 * purchases or equips. On first load it waits in the loading panel until Update sees the login
 * reply and OnEvent receives STATISTICS_LOADED.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using I2.Loc;
using GalraTix;
using Steamworks;

/// <summary>
/// Derives from Photon.MonoBehaviour so that PUN callbacks such as OnJoinedRoom, OnCreatedRoom and
/// OnPhotonRandomJoinFailed reach this object as messages.
/// </summary>
public class NGUIMainMenu : Photon.MonoBehaviour {
	/// <summary>
	/// Set in every Awake, so it refers to the menu of the most recently loaded menu scene.
	/// </summary>
	public static NGUIMainMenu Instance;

	public Texture blackScreenTex;
	
	public GameObject globalManagerPrefab;
	/// <summary>
	/// Static, and the instance is marked DontDestroyOnLoad, so the global manager prefab is
	/// created only on the first menu load of a run; later loads find this reference still set.
	/// </summary>
	private static GameObject globalManagerInstance;
	
	public GameObject voManagerPrefab;
	/// <summary>
	/// Same once-per-run rule as globalManagerInstance, for the voice-over manager prefab.
	/// </summary>
	private static GameObject voManagerInstance;

	/// <summary>
	/// Scene names, indexed by a mission's mapId and picked at random for rooms created
	/// automatically; each entry must be a scene that Application.LoadLevel can load.
	/// </summary>
	public List<string> allMaps;

	public UIWindow upBarPanel;
	public UIWindow mainPanel;
	public UIWindow missionsPanel;
	public UIWindow onlinePanel;
	public UIWindow createPanel;
	public UIWindow searchMatchPanel;
	public UIWindow optionsPanel;
	public UIWindow weaponsPanel;
	public Camera weaponsCamera;
	public UIWindow weaponsEquipPanel;
	public UIWindow armorPanel;
	public UIWindow changeUsernamePanel;
	public UIWindow profilePanel;
	public UIWindow loadingPanel;
	public UIWindow creditsPanel;
	public UIWindow giftPanel;
	public GameObject popupBoxRoot;
	/// <summary>
	/// Tag of the open popup: "quit" makes Confirm exit the application, "message" marks a plain
	/// notice. ClosePopupBox resets it to empty.
	/// </summary>
	string popupBoxState;
	public GameObject menuMarine;

	public GameObject upBarSettingsButton;
	public GameObject upBarBackButton;
	public UILabel upBarPlayerNameLabel;
	public UILabel upBarPlayerLevelLabel;
	public UISlider upBarExpSlider;
	public UILabel upBarCashLabel;
	public UITexture upBarAvatarTexture;
	public UIInput namePopupInput;

	public GameObject chatElements;
	public UIInput chatInput;
	public UILabel chatText;
	/// <summary>
	/// Flipped by ChatButton on the main panel to show or hide the chat elements.
	/// </summary>
	bool chatBoxActive;

	public GameObject giftElements;
	
	public GameObject registerButtonMainMenu;
	public UILabel mainMenuInfoLabel;
	/// <summary>
	/// Seconds left before Update hides mainMenuInfoLabel; zero means no countdown is running.
	/// </summary>
	float mainMenuInfoLabelTimer;

	/// <summary>
	/// Phases that UpdateSearchOnlineMatch advances while the search panel is shown: IDLE restarts
	/// connecting, CONNECTING waits for a connection and the lobby, SEARCHING_ROOMS scans for open
	/// rooms, and JOINING_ROOM waits for a pending join or create to finish.
	/// </summary>
	enum eMatchMakingState {
		IDLE,
		CONNECTING,
		SEARCHING_ROOMS,
		JOINING_ROOM
	}
	eMatchMakingState m_matchMakingState;
	/// <summary>
	/// Countdown between connect or lobby-join attempts; at zero an attempt is made and the timer
	/// goes back to 3 seconds.
	/// </summary>
	float connectTimer;
	/// <summary>
	/// Countdown between room scans in SEARCHING_ROOMS; it is set back to 5 seconds after every
	/// scan.
	/// </summary>
	float checkRoomsTimer;
	/// <summary>
	/// Accumulates time spent on the search panel; OnEnterPanel resets it when the online panel
	/// opens.
	/// </summary>
	float matchMakingTimer;
	/// <summary>
	/// Time spent in SEARCHING_ROOMS; past 30 seconds a new room is created instead of waiting
	/// longer.
	/// </summary>
	float matchMakingSearchRoomsTimer;
	
	public UISlider optionsVolumeSlider;
	public UISlider optionsSensitivitySlider;
	public UIToggle optionsLowQualityButton;
	public UIToggle optionsMediumQualityButton;
	public UIToggle optionsHighQualityButton;
	public UIToggle optionsChatToggle;
	public UIToggle invertYAxisToggle;
	public UIToggle antialisingToggle;
	public UIToggle joystickLeftToggle;
	public UIToggle joystickRightToggle;
	public UIInput optionsPlayerNameInput;
	
	/// <summary>
	/// Static flag cleared by the first Awake of a run, so only later menu loads apply
	/// canClickOnBranding to the Branding buttons.
	/// </summary>
	static bool GAME_JUST_OPENED = true;
	
	/// <summary>
	/// Rooms that still have a free slot, rebuilt from the lobby list on each scan in
	/// SEARCHING_ROOMS.
	/// </summary>
	List<RoomInfo> selectedRoomsCache = new List<RoomInfo>();
	/// <summary>
	/// Row objects cloned from roomListRow; RefreshRoomList destroys and recreates them all on
	/// every refresh.
	/// </summary>
	List<GameObject> roomListTable = new List<GameObject>();
	
	/// <summary>
	/// Seconds until the room list is rebuilt while the online panel is shown and connected;
	/// OnEnterPanel sets it to zero so the list is built on the first frame.
	/// </summary>
	float refreshRoomListTimer = 3;
	
	RoomInfo[] allRooms;

	/// <summary>
	/// Buttons and 3D models are matched to profile weapons by GameObject name, so each name must
	/// equal a ProfileWeapon.weaponName.
	/// </summary>
	public GameObject[] guiWeaponsList;
	public GameObject[] modelWeaponsList;
	public UILabel selectedWeaponLabel;
	public UILabel selectedWeaponInfoLabel;
	public GameObject weaponUpgradeButton;
	public GameObject weaponLockedSprite;
	public GameObject weaponEquipButton;
	public GameObject weaponUnequipButton;
	public GameObject weaponSkinButton;

	public UISlider damageSlider;
	public UISlider upgradeDamageSlider;
	public UISlider fireRateSlider;
	public UISlider upgradeFireRateSlider;
	public UISlider accuracySlider;
	public UISlider upgradeAccuracySlider;
	public UISlider ammoSlider;
	public UISlider upgradeAmmoSlider;
	public GameObject equipSlotOneButton;
	public GameObject equipSlotTwoButton;
	public GameObject equipSlotThreeButton;

	public GameObject[] weaponsStatsItems;
	public GameObject[] weaponsSkinItems;

	public GameObject[] weaponsSkinButtons;
	public GameObject weaponsSkinToggleButton;

	public GameObject[] guiArmorList;
	public UILabel selectedArmorPriceLabel;
	public UILabel selectedArmorLabel;
	public UILabel selectedArmorInfoLabel;
	public UILabel selectedArmorEquippedLabel;
	public UITexture selectedArmorTexture;
	public GameObject armorEquipButton;
	public GameObject armorBuyButton;
	
	public UILabel connectingOnlineLabel;
	public GameObject roomListRow;
	
	/// <summary>
	/// Groups the game mode toggles into one inspector block; GetGameModeFromToggle returns the
	/// first one that is on.
	/// </summary>
	[Serializable]
	public class MenuGameModes {
		public UIToggle DeathMatch;
		public UIToggle TeamDeathMatch;
		public UIToggle DoomsdayMatch;
	}
	
	/// <summary>
	/// Groups the map toggles into one inspector block; GetGameLevelFromToggle turns the first one
	/// that is on into a scene name.
	/// </summary>
	[Serializable]
	public class MenuGameLevels {
		public UIToggle garrisonMap;
		public UIToggle outpostMap;
		public UIToggle arenaMap;
		public UIToggle factoryXMap;
		public UIToggle gasPlantMap;
		public UIToggle towersMap;
	}
	
	public MenuGameModes Toggles_GameModes;
	public MenuGameLevels Toggles_GameLevels;
	
	public UITexture createRoomMapPreviewTex;
	
	public UIToggle doubleSpeed;
	public UIToggle doubleJumpForce;
	public UIToggle doubleArmor;
	
	public UILabel gameMaxPlayersLabel;
	public UISlider gameMaxPlayersSlider;
	
	/// <summary>
	/// Max players for rooms this client creates, kept in 2..16 by OnMaxPlayersSliderValueChange;
	/// rooms created by automatic search and by a failed quick play use it too.
	/// </summary>
	int createMaxPlayersValue = 10;
	
	public UILabel profileLabel;

	public GameObject missionOneObj;
	public GameObject missionTwoObj;
	public GameObject missionThreeObj;

	public UILabel giftMessageLabel;
	public GameObject giftCashObj;
	public UILabel giftCashLabel;
	public GameObject giftXpObj;
	public UILabel giftXpLabel;

	public GameObject[] objToHideOnIdNetWindow;
	/// <summary>
	/// Set when a register or login request starts.
	/// </summary>
	bool connectingProfile;
	/// <summary>
	/// True while a room join, room create or map load is pending. It blocks new joins, creates and
	/// mission starts; the Photon failure, left-room and connected callbacks clear it.
	/// </summary>
	bool connectingToRoom;
	
	/// <summary>
	/// The panel last shown through SetPanel; it stays null until the first SetPanel call reaches
	/// its show step.
	/// </summary>
	UIWindow currentPanel;
	AsyncOperation loadingLevelAsync;
	/// <summary>
	/// When set, Update clears it on the next frame and shows currentPanel again, or shows the
	/// change-username window objects if that panel is current.
	/// </summary>
	bool hideCurrentPanelDueToIdNet;
	/// <summary>
	/// Guard for SetPanel: while a transition runs, further SetPanel calls do nothing and Escape is
	/// ignored.
	/// </summary>
	bool settingPanelBusy;
	
	/// <summary>
	/// Default language, replaced by the saved or Steam-reported language once those are read.
	/// </summary>
	string currentLanguage = "English";
	int selectedWeapon = -1;
	int selectedArmor = -1;
	/// <summary>
	/// Static, so the enabled state of the Branding button scale effect carries over between menu
	/// loads.
	/// </summary>
	static bool canClickOnBranding = true;

	static bool firstLaunch = true;

	void Awake() {
		Instance = this;
		
		// Restores normal time speed, which the realtime waits in SetPanel do not need but the
		// one-second wait in LoadMap does.
		Time.timeScale = 1;
		
		// Creates the persistent global manager only when no earlier menu load has done so, and
		// sets up ZPlayerPrefs in the same once-per-run step.
		if (globalManagerInstance == null) {
			if (globalManagerPrefab) {
				globalManagerInstance = Instantiate(globalManagerPrefab, Vector3.zero, Quaternion.identity);
				DontDestroyOnLoad(globalManagerInstance);
				
				ZPlayerPrefs.Initialize ("YOUR_PREFS_PASSWORD", "YOUR_PREFS_SALT");
			}
		}
		
		if (voManagerInstance == null) {
			if (voManagerPrefab) {
				voManagerInstance = Instantiate(voManagerPrefab, Vector3.zero, Quaternion.identity);
				DontDestroyOnLoad(voManagerInstance);
			}
		}
		
		// The popup starts hidden; ShowPopupBox activates it.
		NGUITools.SetActive(popupBoxRoot, false);

		if (GlobalManager.TEST_BUILD)
			NGUITools.SetActive(chatElements, false);
		else
			NGUITools.SetActive(chatElements, false);
		
		// The row is a template that RefreshRoomList clones; it stays inactive otherwise.
		roomListRow.gameObject.SetActive(false);
		
		if (GAME_JUST_OPENED) {
			GAME_JUST_OPENED = false;
		}
		else {
			if (this.transform.root) {
				GameObject rootGo = this.transform.root.gameObject;
				
				List<GameObject> objsToCheck = new List<GameObject>();
				// Collects every object under the scene root tagged Branding, then turns each
				// one's UIButtonScale on or off from the static flag.
				Utils.FindGameObjectWithTagChildrenRecursively(rootGo, "Branding", objsToCheck);
				
				foreach (GameObject go in objsToCheck) {
					if (go.GetComponent<UIButtonScale>() != null)
						go.GetComponent<UIButtonScale>().enabled = canClickOnBranding;
				}
			}
		}

		// Random.Range with int bounds excludes the upper bound, so this picks 0, 1 or 2 and
		// exactly one mode toggle starts active; startsActive is set in Awake, before the toggles
		// run their own start-up.
		int gameModeId = UnityEngine.Random.Range(0, 3);
		Toggles_GameModes.DeathMatch.startsActive = (gameModeId == 0);
		Toggles_GameModes.TeamDeathMatch.startsActive = (gameModeId == 1);
		Toggles_GameModes.DoomsdayMatch.startsActive = (gameModeId == 2);

		// Picks 0..5, one of the six map toggles, so the create panel opens with a random map
		// already selected.
		int gameLevelId = UnityEngine.Random.Range(0, 6);
		Toggles_GameLevels.garrisonMap.startsActive = (gameLevelId == 0);
		Toggles_GameLevels.outpostMap.startsActive = (gameLevelId == 1);
		Toggles_GameLevels.arenaMap.startsActive = (gameLevelId == 2);
		Toggles_GameLevels.factoryXMap.startsActive = (gameLevelId == 3);
		Toggles_GameLevels.gasPlantMap.startsActive = (gameLevelId == 4);
		Toggles_GameLevels.towersMap.startsActive = (gameLevelId == 5);
	}

	void Start() {
		// Clears any mission state left by a previous game before the menu is used.
		GlobalManager.Instance.missions.LeaveMission();
		
		// Turns Photon message dispatch back on, because LoadMap turns it off before switching
		// scenes.
		PhotonNetwork.isMessageQueueRunning = true;
		PhotonNetwork.autoJoinLobby = true;

		// Eight network sends and eight serialization passes per second.
		PhotonNetwork.sendRate = 8;
		PhotonNetwork.sendRateOnSerialize = 8;
		
		// Pairs with the UnRegister in OnDestroy; OnEvent reacts only to STATISTICS_LOADED.
		EventsManager.Register(new EventsManager.GameEventHandler(OnEvent));

		RefreshPlayerSettings();
		RefreshUpBarData();

		// Runs the profile and language set-up a moment later through Invoke instead of inside
		// Start.
		Invoke("DelayStart", 0.01f);
		
		// Frees the cursor, which a game scene may have locked.
		Screen.lockCursor = false;
	}
	
	/// <summary>
	/// Uses statisticsLoaded to tell a first load from a return to the menu. On a first load it
	/// picks online mode and language, starts the login request and shows the loading panel. On a
	/// return it goes straight to the main panel and dresses the menu character.
	/// </summary>
	void DelayStart() {

		if (GlobalManager.Instance.profile.statisticsLoaded == false) {
			
			if (SteamManager.Initialized) {
				
				// Without a Steam user who is logged on, Photon runs in offline mode.
				PhotonNetwork.offlineMode = !SteamUser.BLoggedOn();
				
				GlobalManager.Instance.profile.PlayerName = SteamFriends.GetPersonaName();
				
				currentLanguage = SteamApps.GetCurrentGameLanguage();
				// Any language name containing "chinese" is mapped to the single Chinese
				// localization name.
				if (currentLanguage.ToLower().Contains("chinese")) {
					currentLanguage = "Chinese (Simplified)";
				}
				
				PlayerPrefs.SetString("Language", currentLanguage);
				
				// Switches localization only when I2 has that language; otherwise the current one
				// stays.
				if (LocalizationManager.HasLanguage(currentLanguage)) {
					LocalizationManager.CurrentLanguage = currentLanguage;
				}
			}
			else {
				PhotonNetwork.offlineMode = true;
				
				if (PlayerPrefs.HasKey("Language")) {
					currentLanguage = PlayerPrefs.GetString("Language", "english");
				}
				
				if (LocalizationManager.HasLanguage(currentLanguage)) {
					LocalizationManager.CurrentLanguage = currentLanguage;
				}
			}
			
			// Starts an automatic login with the profile name; the reply is picked up from
			// GlobalManager's response fields in Update.
			TryRegisterOrLogin(true, true, false, true);
			
			upBarPanel.Hide(true);
			
			// Shows the loading panel at once, with no fade, while the login runs.
			StartCoroutine(SetPanel(loadingPanel, null, true, true));
			
			optionsPlayerNameInput.value = GlobalManager.Instance.profile.PlayerName;
		}
		else {
			
			upBarPanel.Show(true);

			StartCoroutine(SetPanel(mainPanel, null, true, true));

			UpdateMenuCharacterArmor();
		}
	}

	/// <summary>
	/// Unregisters with a new delegate over the same method; C# delegate equality compares target
	/// and method, so this matches the delegate registered in Start.
	/// </summary>
	void OnDestroy() { 
		EventsManager.UnRegister(new EventsManager.GameEventHandler(OnEvent));
	}

	/// <summary>
	/// Copies saved PlayerPrefs into the option widgets and applies volume and language. A key that
	/// is missing from PlayerPrefs leaves the default set just before it.
	/// </summary>
	void RefreshPlayerSettings() {
		//options volume
		if (PlayerPrefs.HasKey("Volume")) {
			optionsVolumeSlider.value = PlayerPrefs.GetFloat("Volume");
			AudioListener.volume = optionsVolumeSlider.value;
		}

		//options sensitivity
		optionsSensitivitySlider.value = 0.5f;
		if (PlayerPrefs.HasKey("Sensitivity")) {
			optionsSensitivitySlider.value = PlayerPrefs.GetFloat("Sensitivity");
		}

		//options quality
		string[] qNames = QualitySettings.names;
		// Low, medium and high map to the first, middle and last quality levels: with six levels
		// that is 0, 3 and 5. A current level that is none of these leaves all three toggles off.
		int qLowId = 0;
		int qMediumId = qNames.Length / 2;
		int qHighId = qNames.Length - 1;
		optionsLowQualityButton.value = (qLowId == QualitySettings.GetQualityLevel());
		optionsMediumQualityButton.value = (qMediumId == QualitySettings.GetQualityLevel());
		optionsHighQualityButton.value = (qHighId == QualitySettings.GetQualityLevel());

		//options chat
		bool chatEnabled = true;
		if (PlayerPrefs.HasKey("ChatEnable")) {
			// Reached only when the key exists, so the fallback value passed to GetInt is not what
			// decides the result.
			chatEnabled = PlayerPrefs.GetInt("ChatEnable", 1) > 0;
		}
		optionsChatToggle.value = chatEnabled;

		//options invert y axis
		bool invertYAxis = false;
		if (PlayerPrefs.HasKey("InvertYAxis")) {
			invertYAxis = PlayerPrefs.GetInt("InvertYAxis", 1) > 0;
		}
		invertYAxisToggle.value = invertYAxis;

		bool antialiasing = false;
		if (PlayerPrefs.HasKey("Antialiasing")) {
			antialiasing = PlayerPrefs.GetInt("Antialiasing", 0) > 0;
		}
		antialisingToggle.value = antialiasing;

		bool joystickLeft = true;
		if (PlayerPrefs.HasKey("JoystickLeft")) {
			joystickLeft = PlayerPrefs.GetInt("JoystickLeft", 1) > 0;
		}
		joystickLeftToggle.value = joystickLeft;
		// Both joystick toggles come from one saved flag, so exactly one of them starts on.
		joystickRightToggle.value = !joystickLeft;

		//language setup
		if (PlayerPrefs.HasKey("Language")) {
			currentLanguage = PlayerPrefs.GetString("Language", "English");
		}
		
		if (LocalizationManager.HasLanguage(currentLanguage)) {
			LocalizationManager.CurrentLanguage = currentLanguage;
		}
	}

	/// <summary>
	/// Re-reads profile data into the top bar. It runs on every panel entry and after any change to
	/// cash, XP, name or equipment.
	/// </summary>
	public void RefreshUpBarData() {
		
		// The back button shows on every panel except the main one and the initial null state; the
		// settings button always shows.
		if (currentPanel == null || currentPanel == mainPanel) {
			NGUITools.SetActive(upBarSettingsButton, true);
			NGUITools.SetActive(upBarBackButton, false);
		}
		else {
			NGUITools.SetActive(upBarSettingsButton, true);
			NGUITools.SetActive(upBarBackButton, true);
		}
		
		//up bar label updates
		int level = GlobalManager.Instance.profile.Level;
		int xpValue = GlobalManager.Instance.profile.Xp;
		int minXpForLevel = GlobalManager.Instance.profile.GetXpForLevel(level - 1);
		int maxXpForLevel = GlobalManager.Instance.profile.GetXpForLevel(level);
		// Progress through the current level: at level 3 with thresholds 200 and 500 and 350 XP,
		// the result is (350 - 200) / (500 - 200) = 0.5. Clamp01 keeps the slider within 0..1 when
		// XP lies outside the two thresholds.
		float currentXp = (float)(xpValue - minXpForLevel) / (float)(maxXpForLevel - minXpForLevel);
		
		upBarExpSlider.value = Mathf.Clamp01(currentXp);
		upBarPlayerNameLabel.text = GlobalManager.Instance.profile.PlayerName;
		upBarPlayerLevelLabel.text = "Lvl. " + level.ToString();
		upBarCashLabel.text = GlobalManager.Instance.profile.GetCash().ToString();

		//update avatar
		
		string armorMasksName = GlobalManager.Instance.profile.GetActiveArmorNameByClass(1);
		Texture armorMasksTex = GlobalManager.Instance.resources.GetTexture(armorMasksName);
		if (armorMasksTex != null)
			upBarAvatarTexture.mainTexture = armorMasksTex;
		
		// The level-up pulse plays once, because the flag is cleared before the scale tween
		// starts.
		if (GlobalManager.Instance.profile.hasJustLeveledUp) {
			GlobalManager.Instance.profile.hasJustLeveledUp = false;
			StartCoroutine(GameUtils.TweenScaleGO(upBarPlayerLevelLabel.gameObject, upBarPlayerLevelLabel.transform.localScale, upBarPlayerLevelLabel.transform.localScale + new Vector3(0.1f, 0.1f, 0.1f), 0.75f, 0.1f));
		}
	}

	public void OnVolumeSliderValueChange() {
		// Applies the volume at once and saves it; RefreshPlayerSettings restores it on the next
		// menu load.
		AudioListener.volume = optionsVolumeSlider.value;
		PlayerPrefs.SetFloat("Volume", optionsVolumeSlider.value);
	}

	public void OnSensitivitySliderValueChange() {
		PlayerPrefs.SetFloat("Sensitivity", optionsSensitivitySlider.value);
	}

	/// <summary>
	/// Maps the slider's 0..1 to a whole number of players from 2 to 16 and snaps the slider to
	/// that step. For example, 0.5 gives 2 + round(0.5 * 14) = 9, and the slider is then set to the
	/// position LinearFunc gives for 9.
	/// </summary>
	public void OnMaxPlayersSliderValueChange() {
		float clampedValue = Mathf.Clamp(gameMaxPlayersSlider.value, 0, 1);
		createMaxPlayersValue = 2 + Mathf.RoundToInt(clampedValue * 14);
		gameMaxPlayersSlider.value = UtilsMath.LinearFunc(2, 16, 0, 1, createMaxPlayersValue);
		gameMaxPlayersLabel.text = "Max Players: " + createMaxPlayersValue;
	}

	/// <summary>
	/// The quality toggle that is on decides the level, with later toggles taking precedence; if
	/// none is on, the current level is kept. The level is applied and saved only when it actually
	/// changes.
	/// </summary>
	public void OnQualityToggleChange() {
		string[] qNames = QualitySettings.names;
		int qLowId = 0;
		int qMediumId = qNames.Length / 2;
		int qHighId = qNames.Length - 1;
		int newQualityId = QualitySettings.GetQualityLevel();
		if (optionsLowQualityButton.value)
			newQualityId = qLowId;
		if (optionsMediumQualityButton.value)
			newQualityId = qMediumId;
		if (optionsHighQualityButton.value)
			newQualityId = qHighId;
		if (newQualityId != QualitySettings.GetQualityLevel()) {
			QualitySettings.SetQualityLevel(newQualityId, true);
			PlayerPrefs.SetInt("Quality", newQualityId);
		}
	}

	public void OnChatToggleChange() {
		PlayerPrefs.SetInt("ChatEnable", optionsChatToggle.value ? 1 : 0);
	}

	public void OnInvertYAxisToggleChange() {
		PlayerPrefs.SetInt("InvertYAxis", invertYAxisToggle.value ? 1 : 0);
	}
	
	public void OnAntialisingToggleChange() {
		PlayerPrefs.SetInt("Antialiasing", antialisingToggle.value ? 1 : 0);
	}

	/// <summary>
	/// Saves whichever joystick toggle is on; if neither is on, nothing is written.
	/// </summary>
	public void OnJoystickToggleChange() {
		if (joystickLeftToggle.value)
			PlayerPrefs.SetInt("JoystickLeft", 1);
		if (joystickRightToggle.value)
			PlayerPrefs.SetInt("JoystickLeft", 0);
	}

	/// <summary>
	/// Names shorter than two characters are ignored. A valid name is saved under "Username", the
	/// same key that guest login reads.
	/// </summary>
	public void OnOptionsPlayerNameChange() {
		if (optionsPlayerNameInput.value != null && 
		    optionsPlayerNameInput.value.Length > 1) {
			GlobalManager.Instance.profile.PlayerName = optionsPlayerNameInput.value;
			PlayerPrefs.SetString("Username", GlobalManager.Instance.profile.PlayerName);
			RefreshUpBarData();
		}
	}

	/// <summary>
	/// Back navigation. An open popup closes first; otherwise each panel returns to its parent:
	/// weapon equip to weapons, create to online, credits to options, and the rest to main. On the
	/// main panel, back opens a quit confirmation.
	/// </summary>
	void OnBackPressed() {
		if (popupBoxRoot.activeInHierarchy && popupBoxState.Length > 0) {
			ClosePopupBox();
		}
		else if (currentPanel == missionsPanel || currentPanel == onlinePanel || 
		    currentPanel == weaponsPanel || currentPanel == armorPanel ||
		    currentPanel == optionsPanel || currentPanel == changeUsernamePanel ||
		    currentPanel == profilePanel || currentPanel == searchMatchPanel ||
		    currentPanel == giftPanel) {
			StartCoroutine(SetPanel(mainPanel, currentPanel));
		}
		else if (currentPanel == weaponsEquipPanel) {
			StartCoroutine(SetPanel(weaponsPanel, currentPanel));
		}
		else if (currentPanel == createPanel) {
			StartCoroutine(SetPanel(onlinePanel, currentPanel));
		}
		else if (currentPanel == creditsPanel) {
			StartCoroutine(SetPanel(optionsPanel, currentPanel));
		}
		else if (currentPanel == mainPanel) {
			popupBoxState = "quit";
			ShowPopupBox("Are you sure you want to quit ?", true);
		}
	}
	
	/// <summary>
	/// Shows or hides the objects listed in objToHideOnIdNetWindow together.
	/// </summary>
	void SetVisibleChangeUsernameIdnetWindow(bool visible) {
		foreach (GameObject go in objToHideOnIdNetWindow) {
			NGUITools.SetActive(go, visible);
		}
	}
	
	void OnGUI() {
	}

	/// <summary>
	/// Each frame, in this order: re-shows a panel if asked, counts down the info label, handles
	/// Escape, runs matchmaking, refreshes the room list, updates the map preview, then checks for
	/// a pending server reply.
	/// </summary>
	void Update() {
		
		if (hideCurrentPanelDueToIdNet) {
			hideCurrentPanelDueToIdNet = false;
			
			if (currentPanel != changeUsernamePanel) {
				currentPanel.Show();
			}
			else {
				SetVisibleChangeUsernameIdnetWindow(true);
			}
		}
		
		//any countdowns show here
		if (mainMenuInfoLabelTimer > 0) {
			mainMenuInfoLabelTimer -= Time.deltaTime;
			if (mainMenuInfoLabelTimer <= 0) {
				mainMenuInfoLabelTimer = 0;
				NGUITools.SetActive(mainMenuInfoLabel.gameObject, false);
			}
		}

		// Escape is ignored during a panel transition, since a SetPanel started then would be
		// dropped by the busy guard.
		if (Input.GetKeyDown(KeyCode.Escape) &&
		    currentPanel != null && !settingPanelBusy) {
			OnBackPressed();
		}

		// In test builds the backtick key shows or hides the chat elements.
		if (Input.GetKeyDown("`") &&
		    GlobalManager.TEST_BUILD) {
			NGUITools.SetActive(chatElements, !chatElements.activeInHierarchy);
		}
		
		if (currentPanel == searchMatchPanel) {
			UpdateSearchOnlineMatch();
		}
		else if (currentPanel == onlinePanel || currentPanel == createPanel) {
			// If the Photon connection drops on the online or create panel, the player is sent to
			// the search panel in CONNECTING state, where the connection is retried.
			if (PhotonNetwork.connected == false) {
				connectTimer = 0;
				m_matchMakingState = eMatchMakingState.CONNECTING;
				connectingOnlineLabel.text = "Connecting...";
				StartCoroutine(SetPanel(searchMatchPanel, currentPanel));
			}
		}
		
		// Rebuilds the room list every 3 seconds while connected.
		if (currentPanel == onlinePanel && PhotonNetwork.connected) {
			if (refreshRoomListTimer > 0) {
				refreshRoomListTimer -= Time.deltaTime;
			}
			else {
				refreshRoomListTimer = 3;
				RefreshRoomList();
			}
		}
		
		if (currentPanel == createPanel) {
			// The preview texture name is the level name plus "Map": "Outpost" looks up
			// "OutpostMap".
			string gameLevel = GetGameLevelFromToggle();
			if (String.IsNullOrEmpty(gameLevel) == false) {
				Texture mapTex = GlobalManager.Instance.resources.GetTexture(gameLevel + "Map");
				createRoomMapPreviewTex.mainTexture = mapTex;
			}
		}
		
		GlobalManager globalManager = GlobalManager.Instance;
		// A reply is ready once the request has finished and the response string is not empty.
		// Both fields are cleared afterwards, so each reply is handled once.
		if (!globalManager.waitingForServer && globalManager.serverResponse != string.Empty) {
			if (globalManager.serverRequestType == "Register") {
				// After a successful register or login the profile data is loaded and the loading
				// panel stays up; OnEvent moves to the main panel when STATISTICS_LOADED arrives.
				if (globalManager.serverResponse == "Success") {
					if (globalManager.isLoggedIn) {
						GlobalManager.Instance.profile.LoadData(false);
						StartCoroutine(SetPanel(loadingPanel, currentPanel, true, false, true));
					}
					else {
						Debug.Log("Error register log in");
					}
				}
				else {
					// When the request fails, a user who is logged in still gets local data and
					// the main panel; anyone else is sent to the username panel.
					if (GlobalManager.Instance.isLoggedIn) {
						GlobalManager.Instance.profile.LoadData(true);
						StartCoroutine(SetPanel(mainPanel, currentPanel, false, false, true));
					}
					else {
						StartCoroutine(SetPanel(changeUsernamePanel, currentPanel, false, false, true));
					}
				}
			}
			else if (globalManager.serverRequestType == "SendGameOver") {
			}
			else if (globalManager.serverRequestType == "MissionComplete") {
			}
			
			globalManager.serverRequestType = string.Empty;
			globalManager.serverResponse = string.Empty;
		}
	}
	
	/// <summary>
	/// Advances matchmaking by one frame; Update calls this only while the search panel is current.
	/// </summary>
	void UpdateSearchOnlineMatch() {
		matchMakingTimer += Time.deltaTime;
		
		switch (m_matchMakingState) {
		case eMatchMakingState.IDLE:
			connectTimer = 0;
			m_matchMakingState = eMatchMakingState.CONNECTING;
			break;
		case eMatchMakingState.CONNECTING:
			if (PhotonNetwork.connected == false) {
				if (connectTimer > 0) {
					connectTimer -= Time.deltaTime;
				}
				else {
					// Starts a new connection only when Photon is not already connecting,
					// initializing or disconnecting. The EU region is set before connecting with
					// this version string, and only clients on the same version string see each
					// other's rooms.
					if (PhotonNetwork.connectionState != ConnectionState.Connecting &&
					    PhotonNetwork.connectionState != ConnectionState.InitializingApplication &&
					    PhotonNetwork.connectionState != ConnectionState.Disconnecting) {
						PhotonNetwork.PhotonServerSettings.PreferredRegion = CloudRegionCode.eu;
						PhotonNetwork.ConnectUsingSettings("armedforces.v0.0.1");
					}
					// Waits 3 seconds before the next check or attempt.
					connectTimer = 3;
				}
			}
			else {
				if (PhotonNetwork.insideLobby == false) {
					if (connectTimer > 0) {
						connectTimer -= Time.deltaTime;
					}
					else {
						// Connected but not in the lobby, so a lobby join is retried every 3
						// seconds.
						PhotonNetwork.JoinLobby();
						connectTimer = 3;
					}
				}
				else {
					// In the lobby, so the scan timers are primed and the menu moves to the online
					// panel; entering that panel resets the state to IDLE.
					checkRoomsTimer = 1;
					matchMakingSearchRoomsTimer = 0;
					StartCoroutine(SetPanel(onlinePanel, currentPanel));
				}
			}
			break;
		case eMatchMakingState.SEARCHING_ROOMS:
			matchMakingSearchRoomsTimer += Time.deltaTime;
			// After 30 seconds without a free room, creates a TDM room on a random map using the
			// current modifier toggles and max players.
			if (matchMakingSearchRoomsTimer > 30) {
				// Random.Range(1111, 9999) gives 1111..9998, so room names look like "Room4821".
				string roomName = "Room" + UnityEngine.Random.Range(1111, 9999).ToString();
				string gameMode = "TDM";
				int roundDuration = 300;
				
				PhotonNetwork.player.name = GlobalManager.Instance.profile.PlayerName;
				ExitGames.Client.Photon.Hashtable customProps = new ExitGames.Client.Photon.Hashtable() {
					{ "MapName", allMaps[UnityEngine.Random.Range(0, allMaps.Count)] },
					{ "RoundDuration", roundDuration }, 
					{ "GameMode", gameMode },
					{ "DoubleSpeed", doubleSpeed.value ? 1 : 0 },
					{ "DoubleJumpForce", doubleJumpForce.value ? 1 : 0 },
					{ "DoubleArmor", doubleArmor.value ? 1 : 0}
				};
				// Properties listed for the lobby are returned in GetRoomList results, which is
				// where RefreshRoomList reads MapName and GameMode.
				string[] lobbyProps = { "MapName", "RoundDuration", "GameMode", "DoubleSpeed", "DoubleJumpForce", "DoubleArmor" };
				
				RoomOptions options = new RoomOptions() { 
					isVisible = true, 
					isOpen = true, 
					maxPlayers = (byte)createMaxPlayersValue, 
					customRoomProperties = customProps, 
					customRoomPropertiesForLobby = lobbyProps
				};
				
				SetPhotonPlayerData();
				
				PhotonNetwork.CreateRoom(roomName, options, null);
				
				connectingToRoom = true;

				m_matchMakingState = eMatchMakingState.JOINING_ROOM;
			}
			
			if (checkRoomsTimer > 0) {
				checkRoomsTimer -= Time.deltaTime;
			}
			else {
				selectedRoomsCache.Clear();
				
				foreach (RoomInfo roomInfo in PhotonNetwork.GetRoomList()) {
					// Keeps only rooms with a free slot; one of them is then joined at random.
					if (roomInfo.playerCount < roomInfo.maxPlayers) {
						selectedRoomsCache.Add(roomInfo);
					}
				}
				
				if (selectedRoomsCache.Count > 0) {
					GlobalManager.Instance.OnlineGame = true;
					
					SetPhotonPlayerData();
					
					int roomId = UnityEngine.Random.Range(0, selectedRoomsCache.Count);
					PhotonNetwork.JoinRoom(selectedRoomsCache[roomId].name);
					PhotonNetwork.playerName = GlobalManager.Instance.profile.PlayerName;
					
					connectingToRoom = true;
					
					m_matchMakingState = eMatchMakingState.JOINING_ROOM;
				}
				
				// Scans again after 5 seconds.
				checkRoomsTimer = 5;
			}
			break;
		case eMatchMakingState.JOINING_ROOM:
			// A failed join or create clears connectingToRoom through a Photon callback, and the
			// menu then goes back to the online panel in IDLE.
			if (connectingToRoom == false) {
				m_matchMakingState = eMatchMakingState.IDLE;
				StartCoroutine(SetPanel(onlinePanel, currentPanel));
			}
			break;
		}
	}
	
	/// <summary>
	/// Shared NGUI click handler. The clicked button's parent name picks the panel handler and the
	/// button name picks the action, so renaming either object in the scene disconnects the button.
	/// </summary>
	public void OnClick() {
		GameObject goButton = UIButton.current.gameObject;
		GameObject goButtonParent = UIButton.current.transform.parent.gameObject;
		string buttonName = goButton.name;
		string parentName = goButtonParent.name;
		
		if (parentName == "MainPanel") {
			HandleMainPanelClick(buttonName);
		}
		else if (parentName == "OnlinePanel") {
			HandleOnlinePanelClick(buttonName);
		}
		else if (parentName == "CreatePanel") {
			HandleCreatePanelClick(buttonName);
		}
		else if (parentName == "WeaponsPanel") {
			HandleWeaponsPanelClick(buttonName);
		}
		else if (parentName == "WeaponEquipPanel") {
			HandleWeaponsEquipPanelClick(buttonName);
		}
		else if (parentName == "ArmorPanel") {
			HandleArmorPanelClick(buttonName);
		}
		else if (parentName == "OptionsPanel") {
			if (buttonName == "CreditsButton") {
				StartCoroutine(SetPanel(creditsPanel, currentPanel));
			}
			else if (buttonName == "EnglishButton") {
				currentLanguage = "English";
				PlayerPrefs.SetString("Language", currentLanguage);
				
				if (LocalizationManager.HasLanguage(currentLanguage)) {
					LocalizationManager.CurrentLanguage = currentLanguage;
				}
			}
			else if (buttonName == "RussianButton") {
				currentLanguage = "Russian";
				PlayerPrefs.SetString("Language", currentLanguage);

				if (LocalizationManager.HasLanguage(currentLanguage)) {
					LocalizationManager.CurrentLanguage = currentLanguage;
				}
			}
		}
		else if (parentName == "GiftPanel") {
			HandleGiftPanelClick(buttonName);
		}
		else if (parentName == "ChangeUsernamePanel") {
			HandleChangeNamePanelClick(buttonName);
		}
		else if (currentPanel != loadingPanel) {
			if (buttonName == "SettingsButton" && !upBarBackButton.activeInHierarchy) {
				StartCoroutine(SetPanel(optionsPanel, currentPanel));
			}
			else if (buttonName == "BackButton") {
				OnBackPressed();
			}
		}
	}
	
	/// <summary>
	/// Fills the three mission slots; a null mission hides its slot. The labels are found by child
	/// name inside each slot.
	/// </summary>
	void MissionsPanel_UpdateGUI() {
		MissionsManager missions = GlobalManager.Instance.missions;
		if (missions.MissionOne != null) {
			NGUITools.SetActive(missionOneObj, true);
			
			UILabel missionText = Utils.FindGameObjectChildrenRecursively(missionOneObj, "MissionText").GetComponent<UILabel>();
			UILabel rewardCashLabel = Utils.FindGameObjectChildrenRecursively(missionOneObj, "RewardCashLabel").GetComponent<UILabel>();
			UILabel rewardXpLabel = Utils.FindGameObjectChildrenRecursively(missionOneObj, "RewardXpLabel").GetComponent<UILabel>();
			
			missionText.text = missions.MissionOne.GetDescriptionText();
			rewardCashLabel.text = "" + missions.MissionOne.rewardCash;
			rewardXpLabel.text = "" + missions.MissionOne.rewardXp;
		}
		else {
			NGUITools.SetActive(missionOneObj, false);
		}
		
		if (missions.MissionTwo != null) {
			NGUITools.SetActive(missionTwoObj, true);
			
			UILabel missionText = Utils.FindGameObjectChildrenRecursively(missionTwoObj, "MissionText").GetComponent<UILabel>();
			UILabel rewardCashLabel = Utils.FindGameObjectChildrenRecursively(missionTwoObj, "RewardCashLabel").GetComponent<UILabel>();
			UILabel rewardXpLabel = Utils.FindGameObjectChildrenRecursively(missionTwoObj, "RewardXpLabel").GetComponent<UILabel>();
			
			missionText.text = missions.MissionTwo.GetDescriptionText();
			rewardCashLabel.text = "" + missions.MissionTwo.rewardCash;
			rewardXpLabel.text = "" + missions.MissionTwo.rewardXp;
		}
		else {
			NGUITools.SetActive(missionTwoObj, false);
		}
		
		if (missions.MissionThree != null) {
			NGUITools.SetActive(missionThreeObj, true);
			
			UILabel missionText = Utils.FindGameObjectChildrenRecursively(missionThreeObj, "MissionText").GetComponent<UILabel>();
			UILabel rewardCashLabel = Utils.FindGameObjectChildrenRecursively(missionThreeObj, "RewardCashLabel").GetComponent<UILabel>();
			UILabel rewardXpLabel = Utils.FindGameObjectChildrenRecursively(missionThreeObj, "RewardXpLabel").GetComponent<UILabel>();
			
			missionText.text = missions.MissionThree.GetDescriptionText();
			rewardCashLabel.text = "" + missions.MissionThree.rewardCash;
			rewardXpLabel.text = "" + missions.MissionThree.rewardXp;
		}
		else {
			NGUITools.SetActive(missionThreeObj, false);
		}
	}

	/// <summary>
	/// Starts a fixed offline TDM game on Factory with four players.
	/// </summary>
	public void OnPlayMissionClick() {
		GlobalManager.Instance.OnlineGame = false;
		
		GameManager.playerName = GlobalManager.Instance.profile.PlayerName;
		GameManager.mapName = "Factory";
		GameManager.roundDuration = 300;
		GameManager.gameMode = "TDM";
		GameManager.maxPlayers = 4;
		GameManager.gameWeaponMode = "All weapons";

		GlobalManager.Instance.OnNewSPGame();

		StartCoroutine(LoadMap(GameManager.mapName));
	}
	
	/// <summary>
	/// Starts mission one offline on allMaps[mapId]; ignored while a join or map load is pending.
	/// missionId is set after LoadMap starts, and that is in time, because LoadMap waits one second
	/// before loading the scene.
	/// </summary>
	public void OnPlayMissionOneClick() {
		
		MissionsManager missions = GlobalManager.Instance.missions;
		
		if (missions.MissionOne != null && 
		    !connectingToRoom) {
			GlobalManager.Instance.OnlineGame = false;
			
			GameManager.playerName = GlobalManager.Instance.profile.PlayerName;
			GameManager.mapName = allMaps[missions.MissionOne.mapId];
			GameManager.roundDuration = 300;
			GameManager.gameMode = "Mission";
			GameManager.maxPlayers = 4;
			GameManager.gameWeaponMode = "All weapons";
			
			GlobalManager.Instance.OnNewSPGame();

			StartCoroutine(LoadMap(GameManager.mapName));

			GameManager.missionId = missions.MissionOne.missionId;
		}
	}
	
	/// <summary>
	/// Same as mission one, for the second mission slot.
	/// </summary>
	public void OnPlayMissionTwoClick() {
		
		MissionsManager missions = GlobalManager.Instance.missions;
		
		if (missions.MissionTwo != null &&
		    !connectingToRoom) {
			GlobalManager.Instance.OnlineGame = false;
			
			GameManager.playerName = GlobalManager.Instance.profile.PlayerName;
			GameManager.mapName = allMaps[missions.MissionTwo.mapId];
			GameManager.roundDuration = 300;
			GameManager.gameMode = "Mission";
			GameManager.maxPlayers = 4;
			GameManager.gameWeaponMode = "All weapons";
			
			GlobalManager.Instance.OnNewSPGame();
			
			StartCoroutine(LoadMap(GameManager.mapName));
			
			GameManager.missionId = missions.MissionTwo.missionId;
		}
	}
	
	/// <summary>
	/// Same as mission one, for the third mission slot.
	/// </summary>
	public void OnPlayMissionThreeClick() {
		
		MissionsManager missions = GlobalManager.Instance.missions;
		
		if (missions.MissionThree != null &&
		    !connectingToRoom) {
			GlobalManager.Instance.OnlineGame = false;
			
			GameManager.playerName = GlobalManager.Instance.profile.PlayerName;
			GameManager.mapName = allMaps[missions.MissionThree.mapId];
			GameManager.roundDuration = 300;
			GameManager.gameMode = "Mission";
			GameManager.maxPlayers = 4;
			GameManager.gameWeaponMode = "All weapons";
			
			GlobalManager.Instance.OnNewSPGame();
			
			StartCoroutine(LoadMap(GameManager.mapName));
			
			GameManager.missionId = missions.MissionThree.missionId;
		}
	}

	/// <summary>
	/// Join button inside a room-list row; the room name comes from the row's "Room Name" label,
	/// which RefreshRoomList fills.
	/// </summary>
	public void OnJoinRoomClick() {
		if (!connectingToRoom) {
			GameObject goButtonParent = UIButton.current.transform.parent.gameObject;
			string roomName = goButtonParent.transform.Find("Room Name").GetComponent<UILabel>().text;

			GlobalManager.Instance.OnlineGame = true;
			
			SetPhotonPlayerData();
			
			PhotonNetwork.JoinRoom(roomName);
			PhotonNetwork.playerName = GlobalManager.Instance.profile.PlayerName;
			
			connectingToRoom = true;

			m_matchMakingState = eMatchMakingState.JOINING_ROOM;
			
			connectingOnlineLabel.text = ScriptLocalization.Get("Joining room") + "...";
			StartCoroutine(SetPanel(searchMatchPanel, currentPanel));
		}
	}
	
	/// <summary>
	/// Adds any pending level-up and daily gifts, shows the gift button when a gift is waiting, and
	/// hides the info label.
	/// </summary>
	public void MenuPanel_UpdateGUI() {
		
		GiftManager giftManager = GlobalManager.Instance.gifts;
		PlayerProfile profile = GlobalManager.Instance.profile;
		
		// Adds one level-up gift for the next level not yet rewarded. With LevelGiftCollected 2
		// and Level 5, the gift is for level 3 with rewards 0 and 500 + 100 * 3 = 800. Collecting
		// it raises the counter, so later visits offer levels 4 and 5.
		if (profile.LevelGiftCollected < profile.Level) {
			giftManager.AddGift(("LevelUp" + (profile.LevelGiftCollected + 1)).GetHashCode(),
			                    ScriptLocalization.Get("Congratulations for Level") + " " + (profile.LevelGiftCollected + 1) + "!",
			                    0, 500 + 100 * (profile.LevelGiftCollected + 1), Gift_CollectLevelUpReward);
		}
		
		// A daily gift is offered when the saved day of the year differs from today. Rewards cycle
		// with day % 3: day 100 gives 100 % 3 = 1, so 600 and 1500.
		int day = DateTime.Now.DayOfYear;
		if (profile.DailyGiftDayOfYear != day) {
			giftManager.AddGift("DailyGift".GetHashCode(),
			                    ScriptLocalization.Get("Daily gift") + "!",
			                    500 + day % 3 * 100, 1000 + day % 3 * 500, Gift_CollectDailyGiftReward);
		}
		
		GiftManager.Gift gift = giftManager.GetGift();
		bool visibleGift = gift != null;
		
		NGUITools.SetActive(giftElements, visibleGift);

		NGUITools.SetActive(mainMenuInfoLabel.gameObject, false);
		mainMenuInfoLabelTimer = 0;
	}
	
	/// <summary>
	/// Gift callback: marks this gift as collected, adds its cash and XP, and saves the profile.
	/// </summary>
	public static void Gift_CollectIdNetReward(GiftManager.Gift gift) {
		PlayerProfile profile = GlobalManager.Instance.profile;
		profile.IdNetGiftCollected = 1;
		profile.AddCash(gift.cashReward);
		profile.AddXp(gift.xpReward);
		profile.SaveData();
	}
	
	/// <summary>
	/// Gift callback: counts one more level gift as collected, so MenuPanel_UpdateGUI offers the
	/// next level, then adds the rewards and saves.
	/// </summary>
	public static void Gift_CollectLevelUpReward(GiftManager.Gift gift) {
		PlayerProfile profile = GlobalManager.Instance.profile;
		profile.LevelGiftCollected++;
		profile.AddCash(gift.cashReward);
		profile.AddXp(gift.xpReward);
		profile.SaveData();
	}
	
	/// <summary>
	/// Gift callback: stores today's day of the year, so no daily gift is offered again today, then
	/// adds the rewards and saves.
	/// </summary>
	public static void Gift_CollectDailyGiftReward(GiftManager.Gift gift) {
		PlayerProfile profile = GlobalManager.Instance.profile;
		profile.DailyGiftDayOfYear = DateTime.Now.DayOfYear;
		profile.AddCash(gift.cashReward);
		profile.AddXp(gift.xpReward);
		profile.SaveData();
	}

	/// <summary>
	/// Main panel buttons. Play online goes through the search panel to connect first when Photon
	/// is not connected.
	/// </summary>
	void HandleMainPanelClick(string buttonName) {
		if (buttonName == "PlayCampaignButton") {
			//campaign
			StartCoroutine(SetPanel(missionsPanel, currentPanel));
		}
		else if (buttonName == "PlayOnlineButton") {
			if (PhotonNetwork.connected == false) {
				connectTimer = 0;
				m_matchMakingState = eMatchMakingState.CONNECTING;
				connectingOnlineLabel.text = "Connecting...";
				StartCoroutine(SetPanel(searchMatchPanel, currentPanel));
			}
			else {
				StartCoroutine(SetPanel(onlinePanel, currentPanel));
			}
		}
		else if (buttonName == "WeaponsButton") {
			StartCoroutine(SetPanel(weaponsPanel, currentPanel));
		} 
		else if (buttonName == "ArmorButton") {
			StartCoroutine(SetPanel(armorPanel, currentPanel));
		}
		else if (buttonName == "ProfileButton") {
			StartCoroutine(SetPanel(profilePanel, currentPanel));
		}
		else if (buttonName == "ChatButton") {
			chatBoxActive = !chatBoxActive;
			NGUITools.SetActive(chatElements, chatBoxActive);
		}
		else if (buttonName == "GiftBox") {
			StartCoroutine(SetPanel(giftPanel, currentPanel));
		}
	}

	/// <summary>
	/// Only slash commands are handled, and only in test builds. The input is cleared afterwards
	/// whether or not a command ran.
	/// </summary>
	public void OnChatSendMessage() {
		string text = chatInput.value;
		if (text.Length == 0)
			return;
		
		if (text[0] == '/') {
			string[] splits = text.Substring(1).Split(' ');

			if (GlobalManager.TEST_BUILD) {
				Debug.Log("Handle message " + text);
				
				if (splits[0] == "resetsave") {
					GlobalManager.Instance.profile.ResetData();
					GlobalManager.Instance.profile.SaveData();
					
					RefreshUpBarData();
					
					Debug.Log ("Reset save");
				}
				
				if (splits[0] == "addcash") {
					// The amount defaults to 1000 when no argument is given: "/addcash 250" adds
					// 250.
					int cash = splits.Length == 2 ? int.Parse (splits [1]) : 1000;
					GlobalManager.Instance.profile.AddCash(cash);
					
					RefreshUpBarData();
					
					Debug.Log ("Add cash " + cash);
				}
				
				if (splits[0] == "addxp") {
					int xp = splits.Length == 2 ? int.Parse (splits [1]) : 1000;
					GlobalManager.Instance.profile.AddXp(xp);
					
					RefreshUpBarData();
					
					Debug.Log ("Add xp " + xp);
				}
				
				// Unlocks every profile weapon and marks any unbought one as owned at upgrade 1;
				// nothing is saved here.
				if (splits[0] == "unlockall") {
					foreach (PlayerProfile.ProfileWeapon profileWeapon in GlobalManager.Instance.profile.weapons) {
						profileWeapon.unlocked = true;
						
						if (profileWeapon.upgrade == 0) {
							profileWeapon.upgrade = 1;
						}
					}
				}
				
				if (splits[0] == "mission") {
					int mapId = splits.Length >= 2 ? int.Parse (splits [1]) : 0;
					int missionType = splits.Length >= 3 ? int.Parse (splits [2]) : (int)MissionsManager.MissionType.KILLMIX;
					int todo = splits.Length >= 4 ? int.Parse (splits [3]) : 10;
					int progress = splits.Length >= 5 ? int.Parse (splits [4]) : 1;
					int maxPlayers = splits.Length >= 6 ? int.Parse (splits [5]) : 4;
					
					MissionsManager missions = GlobalManager.Instance.missions;
					if (missions.MissionOne != null) {
						missions.MissionOne.mapId = mapId;
						missions.MissionOne.missionType = (MissionsManager.MissionType)missionType;
						missions.MissionOne.todo = todo;
						missions.MissionOne.progress = progress;
						missions.MissionOne.maxPlayers = maxPlayers;
					}
				}
				
				// Flips global invulnerability on or off.
				if (splits[0] == "invulnerable" ||
				    splits[0] == "god") {
					GlobalManager.PLAYER_INVULNERABLE = !GlobalManager.PLAYER_INVULNERABLE;
				}
			}
		}
		
		chatInput.value = string.Empty;
	}

	/// <summary>
	/// Quick play joins a random room. If none is available, OnPhotonRandomJoinFailed creates one.
	/// </summary>
	void HandleOnlinePanelClick(string buttonName) {
		if (buttonName == "CreateButton") {
			StartCoroutine(SetPanel(createPanel, currentPanel));
		}
		else if (buttonName == "QuickPlayButton" && !connectingToRoom) {
			GlobalManager.Instance.OnlineGame = true;
			PhotonNetwork.player.name = GlobalManager.Instance.profile.PlayerName;
			
			SetPhotonPlayerData();
			
			PhotonNetwork.JoinRandomRoom();
			
			connectingToRoom = true;
			m_matchMakingState = eMatchMakingState.JOINING_ROOM;
			
			connectingOnlineLabel.text = ScriptLocalization.Get("Joining room") + "...";
			StartCoroutine(SetPanel(searchMatchPanel, currentPanel));
		}
	}

	/// <summary>
	/// Creates a room from the create panel's mode, map, modifiers and max players, then waits on
	/// the search panel.
	/// </summary>
	void HandleCreatePanelClick(string buttonName) {
		if (buttonName == "StartButton" && !connectingToRoom) {
			// Reseeds Unity's random generator from run time and clock values before picking the
			// room number.
			UnityEngine.Random.InitState((int)Time.realtimeSinceStartup + DateTime.Now.Second + DateTime.Now.Millisecond + DateTime.Now.Minute);
			string roomName = "Room" + UnityEngine.Random.Range(1111, 9999).ToString();
			string gameMode = GetGameModeFromToggle();
			int roundDuration = 300;
			
			PhotonNetwork.player.name = GlobalManager.Instance.profile.PlayerName;
			ExitGames.Client.Photon.Hashtable customProps = new ExitGames.Client.Photon.Hashtable() { 
				{ "MapName", GetGameLevelFromToggle() },
				{ "RoundDuration", roundDuration },
				{ "GameMode", gameMode },
				{ "DoubleSpeed", doubleSpeed.value ? 1 : 0 },
				{ "DoubleJumpForce", doubleJumpForce.value ? 1 : 0 },
				{ "DoubleArmor", doubleArmor.value ? 1 : 0}
			};
			string[] lobbyProps = { "MapName", "RoundDuration", "GameMode", "DoubleSpeed", "DoubleJumpForce", "DoubleArmor" };
			
			RoomOptions options = new RoomOptions() { 
				isVisible = true, 
				isOpen = true, 
				maxPlayers = (byte)createMaxPlayersValue, 
				
				customRoomProperties = customProps, 
				customRoomPropertiesForLobby = lobbyProps
			};
			
			GlobalManager.Instance.OnlineGame = true;
			SetPhotonPlayerData();
			
			PhotonNetwork.CreateRoom(roomName, options, null);

			connectingToRoom = true;
			m_matchMakingState = eMatchMakingState.JOINING_ROOM;

			connectingOnlineLabel.text = ScriptLocalization.Get("Joining room") + "...";
			StartCoroutine(SetPanel(searchMatchPanel, currentPanel));
		}
	}
	
	public void OnGameModeToggle() {
		
	}
	
	public void OnGameLevelToggle() {
		
	}
	
	/// <summary>
	/// Falls back to DM when no mode toggle is on.
	/// </summary>
	string GetGameModeFromToggle() {
		if (Toggles_GameModes.DeathMatch.value) {
			return "DM";
		}
		else if (Toggles_GameModes.TeamDeathMatch.value) {
			return "TDM";
		}
		else if (Toggles_GameModes.DoomsdayMatch.value) {
			return "DOOM";
		}
		
		return "DM";
	}
	
	/// <summary>
	/// The first toggle that is on wins; when none is on, the result is "Factory".
	/// </summary>
	string GetGameLevelFromToggle() {
		if (Toggles_GameLevels.garrisonMap.value) {
			return "Garrison";
		}
		else if (Toggles_GameLevels.outpostMap.value) {
			return "Outpost";
		}
		else if (Toggles_GameLevels.arenaMap.value) {
			return "Arena";
		}
		else if (Toggles_GameLevels.factoryXMap.value) {
			return "FactoryX";
		}
		else if (Toggles_GameLevels.gasPlantMap.value) {
			return "GasPlant";
		}
		else if (Toggles_GameLevels.towersMap.value) {
			return "Towers";
		}
		
		return "Factory";
	}

	/// <summary>
	/// Selects the profile weapon whose name matches the clicked button; an unknown name keeps the
	/// previous selection.
	/// </summary>
	public void WeaponsPanel_OnWeaponClick() {
		GameObject clickedBtn = UIButton.current.gameObject;
		string weaponName = clickedBtn.name;
		
		PlayerProfile profile = GlobalManager.Instance.profile;
		for (int i = 0; i < profile.weapons.Length; i++) {
			if (weaponName == profile.weapons[i].weaponName) {
				selectedWeapon = i;
			}
		}
		
		WeaponsPanel_ViewStats();
	}

	/// <summary>
	/// Redraws the weapons panel: slot borders, dimming, slot numbers and lock icons, the selected
	/// model, stat sliders with a next-upgrade preview, and the buy, upgrade, equip and unequip
	/// buttons.
	/// </summary>
	void WeaponsPanel_UpdateGUI() {
		PlayerProfile profile = GlobalManager.Instance.profile;
		
		// -1 means nothing has been picked yet, so the first profile weapon is shown.
		if (selectedWeapon < 0)
			selectedWeapon = 0;

		PlayerProfile.ProfileWeapon selectedProfWeapon = profile.weapons[selectedWeapon];
		WeaponInfo selectedWeaponInfo = GlobalDefines.GetWeaponInfo(selectedProfWeapon.weaponName);
		
		foreach (GameObject go in guiWeaponsList) {
			go.GetComponent<UIButton>().tweenTarget = null;
			
			PlayerProfile.ProfileWeapon profileWeapon = profile.GetProfileWeaponByName(go.name);
			WeaponInfo weaponInfo = GlobalDefines.GetWeaponInfo(profileWeapon.weaponName);
			
			// A weapon unlocks here, while the panel is drawn, once the player's level reaches its
			// required level; nothing is saved at this point.
			if (profileWeapon.unlocked == false) {
				if (profile.Level >= weaponInfo.requiredLevel) {
					profileWeapon.unlocked = true;
				}
			}
			
			bool isSelected = go.name == selectedProfWeapon.weaponName;
			
			//hide unselected weapon borders
			GameObject oBorder = Utils.FindGameObjectChildrenRecursively(go, "Border");
			UITexture uiBorder = oBorder.GetComponent<UITexture>();
			uiBorder.enabled = isSelected;
			
			//dim unselected weapon slots
			GameObject oBackground = Utils.FindGameObjectChildrenRecursively(go, "Background");
			UISprite uiBackground = oBackground.GetComponent<UISprite>();
			uiBackground.color = isSelected ? new Color(1, 1, 1) : new Color(0.75f, 0.75f, 0.75f);
			
			//set the equipped slots id number
			UILabel uiLabel = Utils.FindGameObjectChildrenRecursively(go, "Label").GetComponent<UILabel>();
			// Shows the equipped slot number 1..3; the label is empty when the weapon is
			// unequipped or locked.
			uiLabel.text = profileWeapon.unlocked ? (profileWeapon.equipped > 0 ? profileWeapon.equipped.ToString() : string.Empty) : string.Empty;
			
			//show lock icon
			GameObject oLock = Utils.FindGameObjectChildrenRecursively(go, "Locked");
			oLock.SetActive(!profileWeapon.unlocked);
		}
		
		foreach (GameObject go in modelWeaponsList) {
			bool isSelected = go.name == selectedProfWeapon.weaponName;
			go.SetActive(isSelected);
		}
		
		selectedWeaponLabel.text = selectedWeaponInfo.aliasWeaponName;
		selectedWeaponInfoLabel.text = selectedProfWeapon.unlocked == false ? ScriptLocalization.Get("Locked! Required level") + " " + selectedWeaponInfo.requiredLevel : string.Empty;
		
		int currentUpgrade = selectedProfWeapon.upgrade;
		int maxUpgrade = selectedWeaponInfo.GetMaxUpgrade();
		
		WeaponStats currentWeaponStats = selectedWeaponInfo.GetStatsForUpgrade(currentUpgrade);

		// Stats are on a 0..100 scale and are divided by 100 for the 0..1 sliders: damage 45 gives
		// 0.45.
		float damageValue = currentWeaponStats.damage / 100f;
		float fireRateValue = currentWeaponStats.fireRate / 100f;
		float accuracyValue = currentWeaponStats.accuracy / 100f;
		float ammoValue = currentWeaponStats.ammo / 100f;

		damageSlider.value = damageValue;
		fireRateSlider.value = fireRateValue;
		accuracySlider.value = accuracyValue;
		ammoSlider.value = ammoValue;

		// At upgrade 0 (not bought) or at the maximum, the preview sliders match the current
		// stats; otherwise they show the next upgrade's stats.
		if (currentUpgrade == 0 || currentUpgrade == maxUpgrade) {
			upgradeDamageSlider.value = damageValue;
			upgradeFireRateSlider.value = fireRateValue;
			upgradeAccuracySlider.value = accuracyValue;
			upgradeAmmoSlider.value = ammoValue;
		}
		else {
			int upgradeToGet = currentUpgrade + 1;
			WeaponStats nextWeaponStats = selectedWeaponInfo.GetStatsForUpgrade(upgradeToGet);

			float upgradeDamageValue = nextWeaponStats.damage / 100f;
			float upgradeFireRateValue = nextWeaponStats.fireRate / 100f;
			float upgradeAccuracyValue = nextWeaponStats.accuracy / 100f;
			float upgradeAmmoValue = nextWeaponStats.ammo / 100f;

			upgradeDamageSlider.value = upgradeDamageValue;
			upgradeFireRateSlider.value = upgradeFireRateValue;
			upgradeAccuracySlider.value = upgradeAccuracyValue;
			upgradeAmmoSlider.value = upgradeAmmoValue;
		}
		
		if (selectedProfWeapon.unlocked == false) {
			NGUITools.SetActive(weaponUpgradeButton, false);
			NGUITools.SetActive(weaponLockedSprite, true);
		}
		else if (currentUpgrade == maxUpgrade) {
			NGUITools.SetActive(weaponUpgradeButton, false);
			NGUITools.SetActive(weaponLockedSprite, false);
		}
		else {
			NGUITools.SetActive(weaponUpgradeButton, true);
			NGUITools.SetActive(weaponLockedSprite, false);
			
			UILabel weaponUpgradeLabel = Utils.FindGameObjectChildrenRecursively(weaponUpgradeButton, "Label").GetComponent<UILabel>();
			UILabel weaponUpgradeCashLabel = Utils.FindGameObjectChildrenRecursively(weaponUpgradeButton, "CashLabel").GetComponent<UILabel>();
			
			// Upgrade 0 means the weapon is not owned, so the first purchase is labeled Buy; the
			// price shown is for the next upgrade.
			weaponUpgradeLabel.text = currentUpgrade == 0 ? ScriptLocalization.Get("Buy") : ScriptLocalization.Get("Upgrade");
			
			int upgradeToGet = currentUpgrade + 1;
			WeaponStats nextWeaponStats = selectedWeaponInfo.GetStatsForUpgrade(upgradeToGet);
			weaponUpgradeCashLabel.text = nextWeaponStats.price.ToString();
		}

		// Equip and unequip show only for owned weapons, and exactly one of them shows, depending
		// on whether the weapon holds a slot.
		if (selectedProfWeapon.unlocked && currentUpgrade > 0) {
			NGUITools.SetActive(weaponEquipButton, selectedProfWeapon.equipped == 0);
			NGUITools.SetActive(weaponUnequipButton, selectedProfWeapon.equipped > 0);
		}
		else {
			NGUITools.SetActive(weaponEquipButton, false);
			NGUITools.SetActive(weaponUnequipButton, false);
		}
	}
	
	/// <summary>
	/// Shows the selected weapon's model and one button per skin it has. The skin toggle button is
	/// hidden here.
	/// </summary>
	void WeaponsPanel_UpdateSkins() {
		PlayerProfile profile = GlobalManager.Instance.profile;
		
		if (selectedWeapon < 0)
			selectedWeapon = 0;
		
		PlayerProfile.ProfileWeapon selectedProfWeapon = profile.weapons[selectedWeapon];
		
		GameObject currentWeaponModel = null;
		foreach (GameObject go in modelWeaponsList) {
			bool isSelected = go.name == selectedProfWeapon.weaponName;
			go.SetActive(isSelected);
			
			if (isSelected) {
				currentWeaponModel = go;
			}
		}
		
		int playerLevel = profile.Level;
		NGUITools.SetActive(weaponSkinButton, false);
		if (currentWeaponModel) {
			WeaponSkins weaponSkins = currentWeaponModel.GetComponent<WeaponSkins>();
			if (weaponSkins) {
				
				//show only the buttons of existing skins
				for (int i = 0; i < weaponsSkinButtons.Length; i++) {
					// Buttons past the weapon's skin count are hidden. Skins above the player's
					// level show their unlock level and are disabled.
					NGUITools.SetActive(weaponsSkinButtons[i], i < weaponSkins.arrSkins.Count);
					
					if (i < weaponSkins.arrSkins.Count) {
						UIButton uiBtn = weaponsSkinButtons[i].GetComponent<UIButton>();
						UILabel uiLabel = Utils.FindGameObjectChildrenRecursively(weaponsSkinButtons[i], "Label").GetComponent<UILabel>();
						if (uiLabel && uiBtn) {
							if (playerLevel >= weaponSkins.arrSkins[i].minLevel) {
								uiLabel.text = weaponSkins.arrSkins[i].Name;
								uiBtn.isEnabled = true;
							}
							else {
								uiLabel.text = "Unlock Lvl " + weaponSkins.arrSkins[i].minLevel;
								uiBtn.isEnabled = false;
							}
						}
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Shows the selected model and applies the chosen skin index through its WeaponSkins
	/// component, then grants the skin achievement.
	/// </summary>
	void WeaponsPanel_OnSkinClick(int skinId) {
		PlayerProfile profile = GlobalManager.Instance.profile;
		
		if (selectedWeapon < 0)
			selectedWeapon = 0;
		
		PlayerProfile.ProfileWeapon selectedProfWeapon = profile.weapons[selectedWeapon];
		
		GameObject currentWeaponModel = null;

		foreach (GameObject go in modelWeaponsList) {
			bool isSelected = go.name == selectedProfWeapon.weaponName;
			go.SetActive(isSelected);
			
			if (isSelected) {
				currentWeaponModel = go;
			}
		}

		NGUITools.SetActive(weaponSkinButton, false);
		if (currentWeaponModel) {
			WeaponSkins weaponSkins = currentWeaponModel.GetComponent<WeaponSkins>();
			if (weaponSkins) {
				weaponSkins.ChangeSkin(skinId);
			}
		}
		
		GlobalManager.UnlockAchievement("Weapon Skin");
	}
	
	/// <summary>
	/// Switches the weapons panel to the stats view and redraws it; grenades never show the skin
	/// button.
	/// </summary>
	void WeaponsPanel_ViewStats() {
		foreach (GameObject go in weaponsSkinItems) {
			NGUITools.SetActive(go, false);
		}
		
		foreach (GameObject go in weaponsStatsItems) {
			NGUITools.SetActive(go, true);
		}
		
		WeaponsPanel_UpdateGUI();
		
		if (GetCurrentWeaponName() == "Grenade") {
			NGUITools.SetActive(weaponSkinButton, false);
		}
	}
	
	/// <summary>
	/// Returns the selected weapon's name, falling back to the first weapon when none is selected.
	/// </summary>
	string GetCurrentWeaponName() {
		PlayerProfile profile = GlobalManager.Instance.profile;
		if (selectedWeapon < 0)
			selectedWeapon = 0;
		
		return profile.weapons[selectedWeapon].weaponName;
	}
	
	/// <summary>
	/// Switches the weapons panel to the skins view and fills the skin buttons.
	/// </summary>
	void WeaponsPanel_ViewSkins() {
		foreach (GameObject go in weaponsSkinItems) {
			NGUITools.SetActive(go, true);
		}
		
		foreach (GameObject go in weaponsStatsItems) {
			NGUITools.SetActive(go, false);
		}
		
		WeaponsPanel_UpdateSkins();
	}

	/// <summary>
	/// Weapons panel buttons: buy or upgrade, equip, unequip, the stats and skins views, and the
	/// nine skin choices.
	/// </summary>
	void HandleWeaponsPanelClick(string buttonName) {
		if (buttonName == "UpgradeButton") {
			
			if (selectedWeapon >= 0) {
				
				PlayerProfile profile = GlobalManager.Instance.profile;
				PlayerProfile.ProfileWeapon selectedProfWeapon = profile.weapons[selectedWeapon];
				WeaponInfo selectedWeaponInfo = GlobalDefines.GetWeaponInfo(selectedProfWeapon.weaponName);
				
				int currentUpgrade = selectedProfWeapon.upgrade;
				int maxUpgrade = selectedWeaponInfo.GetMaxUpgrade();
				
				if (selectedProfWeapon.unlocked && currentUpgrade < maxUpgrade) {
					int upgradeToGet = currentUpgrade + 1;
					WeaponStats nextWeaponStats = selectedWeaponInfo.GetStatsForUpgrade(upgradeToGet);
					int price = nextWeaponStats.price;
					
					// BuyItem reports whether the player could pay; the upgrade is applied and
					// saved only when it did.
					if (profile.BuyItem(price)) {
						GlobalManager.UnlockAchievement("Weapon mastery");
						selectedProfWeapon.upgrade++;
						profile.SaveData();
						RefreshUpBarData();
						WeaponsPanel_UpdateGUI();
					}
					else {
						popupBoxState = "message";
						ShowPopupBox("You need more money for that.", false);
					}
				}
			}
		}
		else if (buttonName == "EquipButton") {
			StartCoroutine(SetPanel(weaponsEquipPanel, currentPanel));
		}
		else if (buttonName == "UnequipButton") {
			PlayerProfile profile = GlobalManager.Instance.profile;
			PlayerProfile.ProfileWeapon selectedProfWeapon = profile.weapons[selectedWeapon];
			selectedProfWeapon.equipped = 0;
			profile.SaveData();
			RefreshUpBarData();
			WeaponsPanel_UpdateGUI();
		}
		else if (buttonName == "StatsButton") {
			WeaponsPanel_ViewStats();
		}
		else if (buttonName == "SkinButton") {
			// The skins view needs Steam to be initialized and the skins DLC to be installed; the
			// local flag is always false, so this check always runs.
			bool debugAccessEnabled = false;
			if (debugAccessEnabled) {
				WeaponsPanel_ViewSkins();
			}
			else {
				if (SteamManager.Initialized) {
					bool hasDLC = SteamApps.BIsDlcInstalled (new AppId_t(1031300u));
					if (hasDLC) {
						WeaponsPanel_ViewSkins();
					}
					else {
						popupBoxState = "message";
						ShowPopupBox("You need to install Skins DLC to use this feature.", false);
					}
				}
				else {
					popupBoxState = "message";
					ShowPopupBox("You are not logged into Steam.", false);
				}
			}
		}
		else if (buttonName == "SkinButton1") {
			WeaponsPanel_OnSkinClick(0);
		}
		else if (buttonName == "SkinButton2") {
			WeaponsPanel_OnSkinClick(1);
		}
		else if (buttonName == "SkinButton3") {
			WeaponsPanel_OnSkinClick(2);
		}
		else if (buttonName == "SkinButton4") {
			WeaponsPanel_OnSkinClick(3);
		}
		else if (buttonName == "SkinButton5") {
			WeaponsPanel_OnSkinClick(4);
		}
		else if (buttonName == "SkinButton6") {
			WeaponsPanel_OnSkinClick(5);
		}
		else if (buttonName == "SkinButton7") {
			WeaponsPanel_OnSkinClick(6);
		}
		else if (buttonName == "SkinButton8") {
			WeaponsPanel_OnSkinClick(7);
		}
		else if (buttonName == "SkinButton9") {
			WeaponsPanel_OnSkinClick(8);
		}
	}

	/// <summary>
	/// Equips the selected weapon in the chosen slot, then goes back to the weapons panel.
	/// </summary>
	void HandleWeaponsEquipPanelClick(string buttonName) {
		if (buttonName == "SlotOneButton") {
			EquipSelectedWeaponOnSlot(1);
			StartCoroutine(SetPanel(weaponsPanel, currentPanel));
		}
		else if (buttonName == "SlotTwoButton") {
			EquipSelectedWeaponOnSlot(2);
			StartCoroutine(SetPanel(weaponsPanel, currentPanel));
		}
		else if (buttonName == "SlotThreeButton") {
			EquipSelectedWeaponOnSlot(3);
			StartCoroutine(SetPanel(weaponsPanel, currentPanel));
		}
	}
	
	/// <summary>
	/// Empties the chosen slot first, so it holds at most one weapon, then moves the selected
	/// weapon there; the weapon's old slot is left empty.
	/// </summary>
	void EquipSelectedWeaponOnSlot(int slotId) {
		PlayerProfile profile = GlobalManager.Instance.profile;
		for (int i = 0; i < profile.weapons.Length; i++) {
			if (profile.weapons[i].equipped == slotId) {
				profile.weapons[i].equipped = 0;
			}
		}

		PlayerProfile.ProfileWeapon selectedProfWeapon = profile.weapons[selectedWeapon];
		selectedProfWeapon.equipped = slotId;
		profile.SaveData();
	}
	
	/// <summary>
	/// Finds which profile weapon holds each of the three slots and shows its texture; an empty
	/// slot hides its weapon icon. If several weapons claim one slot, the highest index wins.
	/// </summary>
	void WeaponEquipPanel_UpdateGUI() {
		PlayerProfile profile = GlobalManager.Instance.profile;
		GameResources resources = GlobalManager.Instance.resources;
		
		int slotOneWeaponProfileId = -1;
		int slotTwoWeaponProfileId = -1;
		int slotThreeWeaponProfileId = -1;
		
		for (int i = 0; i < profile.weapons.Length; i++) {
			if (profile.weapons[i].equipped == 1) {
				slotOneWeaponProfileId = i;
			}
			else if (profile.weapons[i].equipped == 2) {
				slotTwoWeaponProfileId = i;
			} 
			else if (profile.weapons[i].equipped == 3) {
				slotThreeWeaponProfileId = i;
			}
		}
		
		GameObject slotOneWeapon = Utils.FindGameObjectChildrenRecursively(equipSlotOneButton, "Weapon");
		NGUITools.SetActive(slotOneWeapon, slotOneWeaponProfileId >= 0);
		if (slotOneWeaponProfileId >= 0) {
			UITexture currentWeaponTex = Utils.FindGameObjectChildrenRecursively(slotOneWeapon, "Texture").GetComponent<UITexture>();
			currentWeaponTex.mainTexture = resources.GetTexture(profile.weapons[slotOneWeaponProfileId].weaponName);
		}
		
		GameObject slotTwoWeapon = Utils.FindGameObjectChildrenRecursively(equipSlotTwoButton, "Weapon");
		NGUITools.SetActive(slotTwoWeapon, slotTwoWeaponProfileId >= 0);
		if (slotTwoWeaponProfileId >= 0) {
			UITexture currentWeaponTex = Utils.FindGameObjectChildrenRecursively(slotTwoWeapon, "Texture").GetComponent<UITexture>();
			currentWeaponTex.mainTexture = resources.GetTexture(profile.weapons[slotTwoWeaponProfileId].weaponName);
		}
		
		GameObject slotThreeWeapon = Utils.FindGameObjectChildrenRecursively(equipSlotThreeButton, "Weapon");
		NGUITools.SetActive(slotThreeWeapon, slotThreeWeaponProfileId >= 0);
		if (slotThreeWeaponProfileId >= 0) {
			UITexture currentWeaponTex = Utils.FindGameObjectChildrenRecursively(slotThreeWeapon, "Texture").GetComponent<UITexture>();
			currentWeaponTex.mainTexture = resources.GetTexture(profile.weapons[slotThreeWeaponProfileId].weaponName);
		}
	}
	
	/// <summary>
	/// Selects the profile armor whose name matches the clicked button, then redraws the armor
	/// panel.
	/// </summary>
	public void ArmorPanel_OnArmorClick() {
		GameObject clickedBtn = UIButton.current.gameObject;
		string armorName = clickedBtn.name;
		
		PlayerProfile profile = GlobalManager.Instance.profile;
		for (int i = 0; i < profile.armors.Length; i++) {
			if (armorName == profile.armors[i].armorName) {
				selectedArmor = i;
			}
		}
		
		ArmorPanel_UpdateGUI();
	}
	
	void ArmorPanel_UpdateGUI() {
		PlayerProfile profile = GlobalManager.Instance.profile;
		
		// The default selection is the last equipped armor among the first three entries, or index
		// 0 when none of them is equipped.
		if (selectedArmor < 0) {
			int foundEquipped = -1;
			for (int u = 0; u < Mathf.Min(profile.armors.Length, 3); u++) {
				if (profile.armors[u].equipped == 1) {
					foundEquipped = u;
				}
			}
			selectedArmor = foundEquipped >= 0 ? foundEquipped : 0;
		}
		
		PlayerProfile.ProfileArmor selectedProfArmor = profile.armors[selectedArmor];
		ArmorInfo selectedArmorInfo = GlobalDefines.GetArmorInfo(selectedProfArmor.armorName);
		
		foreach (GameObject go in guiArmorList) {
			go.GetComponent<UIButton>().tweenTarget = null;
			
			PlayerProfile.ProfileArmor profileArmor = profile.GetProfileArmorByName(go.name);
			ArmorInfo armorInfo = GlobalDefines.GetArmorInfo(profileArmor.armorName);
			
			bool isSelected = go.name == selectedProfArmor.armorName;
			
			//hide unselected armor borders
			GameObject oBorder = Utils.FindGameObjectChildrenRecursively(go, "Border");
			UITexture uiBorder = oBorder.GetComponent<UITexture>();
			uiBorder.enabled = isSelected;
			
			//dim unselected armor slots
			GameObject oBackground = Utils.FindGameObjectChildrenRecursively(go, "Background");
			UISprite uiBackground = oBackground.GetComponent<UISprite>();
			uiBackground.color = isSelected ? new Color(1, 1, 1) : new Color(0.75f, 0.75f, 0.75f);
			
			if (isSelected) {
				GameObject oTexture = Utils.FindGameObjectChildrenRecursively(go, "Texture");
				if (oTexture != null) {
					UITexture uiTexture = oTexture.GetComponent<UITexture>();
					if (uiTexture != null) {
						selectedArmorTexture.mainTexture = uiTexture.mainTexture;
						// The preview copies the list icon's texture at twice its width and
						// height.
						selectedArmorTexture.width = uiTexture.width * 2;
						selectedArmorTexture.height = uiTexture.height * 2;
					}
				}
			}
		}
		
		selectedArmorLabel.text = selectedArmorInfo.aliasArmorName;
		selectedArmorInfoLabel.text = ScriptLocalization.Get("Armor") + " +" + selectedArmorInfo.bonusHp;

		selectedArmorEquippedLabel.text = selectedProfArmor.equipped > 0 ? ScriptLocalization.Get("Equipped") : string.Empty;
		NGUITools.SetActive(selectedArmorEquippedLabel.gameObject, selectedProfArmor.equipped > 0);
		
		selectedArmorPriceLabel.text = "" + selectedArmorInfo.price;
		
		// upgrade > 0 means the armor is owned: Buy shows only when it is not owned, and Equip
		// only when it is owned and not equipped.
		bool armorHasBeenBought = selectedProfArmor.upgrade > 0;
		NGUITools.SetActive(armorBuyButton, !armorHasBeenBought);
		NGUITools.SetActive(armorEquipButton, selectedProfArmor.equipped == 0 && armorHasBeenBought);
		
		// Masks (class 1) have no armor bonus line.
		bool isMask = selectedArmorInfo.armorClass == 1;
		NGUITools.SetActive(selectedArmorInfoLabel.gameObject, !isMask);
	}
	
	/// <summary>
	/// Armor panel buttons. Buy sets upgrade to 1 once paid; Equip wears the selected armor.
	/// </summary>
	void HandleArmorPanelClick(string buttonName) {
		if (buttonName == "BuyButton") {
			if (selectedArmor >= 0) {
				PlayerProfile profile = GlobalManager.Instance.profile;
				PlayerProfile.ProfileArmor selectedProfArmor = profile.armors[selectedArmor];
				ArmorInfo selectedArmorInfo = GlobalDefines.GetArmorInfo(selectedProfArmor.armorName);
				
				int currentUpgrade = selectedProfArmor.upgrade;
				
				if (currentUpgrade < 1) {
					int price = selectedArmorInfo.price;
					if (profile.BuyItem(price)) {
						selectedProfArmor.upgrade = 1;
						profile.SaveData();
						RefreshUpBarData();
						ArmorPanel_UpdateGUI();
					}
					else {
						popupBoxState = "message";
						ShowPopupBox("You need more money for that.", false);
					}
				}
			}
		}
		else if (buttonName == "EquipButton") {
			PlayerProfile profile = GlobalManager.Instance.profile;
			PlayerProfile.ProfileArmor selectedProfArmor = profile.armors[selectedArmor];
			
			if (selectedProfArmor.upgrade > 0) {
				// Equipping takes off every other armor of the same class, so only one armor per
				// class is worn at a time.
				foreach (PlayerProfile.ProfileArmor prfArmor in profile.armors) {
					if (prfArmor != selectedProfArmor && 
					    prfArmor.armorClass == selectedProfArmor.armorClass) {
						prfArmor.equipped = 0;
					}
				}
				selectedProfArmor.equipped = 1;
				profile.SaveData();
				ArmorPanel_UpdateGUI();
			}
			
			UpdateMenuCharacterArmor();
			RefreshUpBarData();
		}
	}
	
	/// <summary>
	/// The label expects four lines, in order: level, XP, total kills, cash.
	/// </summary>
	void ProfilePanel_UpdateGUI() {
		PlayerProfile profile = GlobalManager.Instance.profile;
		profileLabel.text = profile.Level + "\n" + profile.Xp + "\n" + profile.TotalKills + "\n" + profile.Cash;
	}
	
	/// <summary>
	/// Shows the next waiting gift's message and only the reward lines greater than zero; with no
	/// gift, the labels keep their old text.
	/// </summary>
	void GiftPanel_UpdateGUI() {
		
		GiftManager giftManager = GlobalManager.Instance.gifts;
		
		GiftManager.Gift gift = giftManager.GetGift();
		if (gift != null) {
			
			giftMessageLabel.text = gift.message;
			
			NGUITools.SetActive(giftCashObj, gift.cashReward > 0);
			if (gift.cashReward > 0) {
				giftCashLabel.text = "+" + gift.cashReward;
			}
			
			NGUITools.SetActive(giftXpObj, gift.xpReward > 0);
			if (gift.xpReward > 0) {
				giftXpLabel.text = "+" + gift.xpReward;
			}
		}
	}
	
	/// <summary>
	/// Collects the next waiting gift, if any, and returns to the main panel, where
	/// MenuPanel_UpdateGUI may add the next gift.
	/// </summary>
	void HandleGiftPanelClick(string buttonName) {
		if (buttonName == "CollectButton") {
			GiftManager giftManager = GlobalManager.Instance.gifts;
			
			GiftManager.Gift gift = giftManager.GetGift();
			if (gift != null) {
				GlobalManager.UnlockAchievement("Collect gift");
				
				giftManager.CollectGift(gift);
			}
			
			StartCoroutine(SetPanel(mainPanel, currentPanel));
		}
	}
	
	/// <summary>
	/// Login and Register send the profile name; Guest sends a generated "Shooter" name.
	/// </summary>
	void HandleChangeNamePanelClick(string buttonName) {
		if (buttonName == "LoginButton") {
			TryRegisterOrLogin(true, false, false);
		} 
		else if (buttonName == "RegisterButton") {
			TryRegisterOrLogin(true, false, true);
		}
		else if (buttonName == "GuestButton") {
			TryRegisterOrLogin(false, false, false);
		}
	}
	
	/// <summary>
	/// Popup buttons. Confirm quits only when the popup asked about quitting; every button closes
	/// the popup.
	/// </summary>
	public void OnPopupBoxClick() {
		GameObject clickedBtn = UIButton.current.gameObject;
		string btnName = clickedBtn.name;
		
		if (btnName == "CancelButton") {
			ClosePopupBox();
		}
		else if (btnName == "ConfirmButton") {
			if (popupBoxState == "quit") {
				Application.Quit();
			}
			ClosePopupBox();
		}
		else if (btnName == "ConfirmMsgButton") {
			ClosePopupBox();
		}
	}
	
	/// <summary>
	/// Hides the current panel and the weapons camera behind the popup. A question shows Confirm
	/// and Cancel; a notice shows a single confirm button.
	/// </summary>
	void ShowPopupBox(string message, bool isQuestion, bool playSound = true) {
		NGUITools.SetActive(popupBoxRoot, true);
		
		if (currentPanel != null)
			currentPanel.Hide(true);

		weaponsCamera.enabled = false;

		GameObject messageObj = Utils.FindGameObjectChildrenRecursively(popupBoxRoot, "Message");
		messageObj.GetComponent<UILabel>().text = message;
		
		GameObject cancelObj = Utils.FindGameObjectChildrenRecursively(popupBoxRoot, "CancelButton");
		GameObject confirmObj = Utils.FindGameObjectChildrenRecursively(popupBoxRoot, "ConfirmButton");
		GameObject confirmMsgObj = Utils.FindGameObjectChildrenRecursively(popupBoxRoot, "ConfirmMsgButton");
		if (isQuestion) {
			NGUITools.SetActive(cancelObj, true);
			NGUITools.SetActive(confirmObj, true);
			NGUITools.SetActive(confirmMsgObj, false);
		}
		else {
			NGUITools.SetActive(cancelObj, false);
			NGUITools.SetActive(confirmObj, false);
			NGUITools.SetActive(confirmMsgObj, true);
		}
	}
	
	/// <summary>
	/// Shows the current panel again and re-runs OnEnterPanel, which refreshes it and turns the
	/// weapons camera back on for the weapons panel.
	/// </summary>
	void ClosePopupBox() {
		popupBoxState = string.Empty;
		NGUITools.SetActive(popupBoxRoot, false);
		
		if (currentPanel != null) {
			currentPanel.Show(true);
		}

		OnEnterPanel(currentPanel);
	}
	
	/// <summary>
	/// Panel transition coroutine. It hides oldPanel and optionally waits for its fade, then shows
	/// the new panel, updates currentPanel and calls OnEnterPanel. While one transition runs,
	/// another call does nothing, so that request is dropped. instant skips both fades, instantHide
	/// skips only the hide fade, and waitForFade false shows the new panel while the old one is
	/// still fading. Waits use real time.
	/// </summary>
	IEnumerator SetPanel(UIWindow panel, UIWindow oldPanel = null, bool instant = false, bool waitForFade = true, bool instantHide = false, float delay = 0) {
		if (!settingPanelBusy) {
			settingPanelBusy = true;

			// The weapons camera is turned off on every switch; OnEnterPanel turns it back on only
			// for the weapons panel.
			weaponsCamera.enabled = false;

			if (delay > 0) {
				yield return new GalraTix.WaitForSecondsRealtime(delay);
			}
			
			if (oldPanel) {
				oldPanel.Hide(instant || instantHide);
				if (!instant && !instantHide && waitForFade) {
					yield return new GalraTix.WaitForSecondsRealtime(oldPanel.fadeDuration);
				}
			}
			
			panel.Show(instant);
			// currentPanel changes only after the old panel's fade, so until then Update still
			// treats the old panel as current.
			OnExitPanel(currentPanel);
			currentPanel = panel;
			OnEnterPanel(currentPanel);
			
			if (!instant) {
				yield return new GalraTix.WaitForSecondsRealtime(panel.fadeDuration);
			}

			settingPanelBusy = false;
		}
	}
	
	/// <summary>
	/// Refreshes whatever the entered panel shows, then always refreshes the top bar.
	/// </summary>
	void OnEnterPanel(UIWindow panel) {
		
		if (panel == mainPanel) {
			MenuPanel_UpdateGUI();
			upBarPanel.Show();
		}
		else if (panel == onlinePanel) {
			refreshRoomListTimer = 0;
			matchMakingTimer = 0;
			// Resets matchmaking to IDLE, so the next time the search panel opens it starts by
			// connecting.
			m_matchMakingState = eMatchMakingState.IDLE;
		}
		else if (panel == createPanel) {
			// Puts the slider and label back to the stored max players value.
			gameMaxPlayersSlider.value = UtilsMath.LinearFunc(2, 16, 0, 1, createMaxPlayersValue);
			gameMaxPlayersLabel.text = "Max Players: " + createMaxPlayersValue;
		}
		else if (panel == weaponsPanel) {
			weaponsCamera.enabled = true;
			
			WeaponsPanel_ViewStats();
		}
		else if (panel == weaponsEquipPanel) {
			WeaponEquipPanel_UpdateGUI();
		}
		else if (panel == armorPanel) {
			ArmorPanel_UpdateGUI();
		}
		else if (panel == profilePanel) {
			ProfilePanel_UpdateGUI();
		}
		else if (panel == missionsPanel) {
			GlobalManager.Instance.missions.LoadMissions();
			MissionsPanel_UpdateGUI();
		}
		else if (panel == giftPanel) {
			GiftPanel_UpdateGUI();
		}
		else if (panel == changeUsernamePanel) {
			// The username panel hides the top bar and shows its extra window objects.
			upBarPanel.Hide(true);
			SetVisibleChangeUsernameIdnetWindow(true);
		}
		
		RefreshUpBarData();
	}
	
	void OnExitPanel(UIWindow panel) {
	}
	
	/// <summary>
	/// Rebuilds the lobby room table. The template is switched on only while cloning, so the clones
	/// start active; it is switched off again at the end.
	/// </summary>
	void RefreshRoomList() {
		roomListRow.SetActive(true);
		
		allRooms = PhotonNetwork.GetRoomList();
		
		var parent = roomListRow.transform.parent;
		
		//Destroy all current elements
		for (int i = 0; i < roomListTable.Count; i++) {
			Destroy(roomListTable[i]);
		}
		roomListTable.Clear();
		
		//Instantiate table rows
		for (int i = 0; i < allRooms.Length; i++) {
			var row = Instantiate(roomListRow, Vector3.zero, Quaternion.identity);
			
			row.transform.parent = parent;
			// Rows stack downward 68 units apart: row 2 sits at y = -136.
			row.transform.localPosition = new Vector3(0, -68 * i, 0);
			row.transform.localScale = new Vector3(1,1,1);
			row.name = "" + i;
			
			var room = allRooms[i];
			
			row.transform.Find("Room Name").GetComponent<UILabel>().text = room.name;
			
			// MapName and GameMode are read from the lobby-visible properties set when the room
			// was created.
			row.transform.Find("Map").GetComponent<UILabel>().text = GameUtils.GetDisplayNameOfLevel((string)room.customProperties["MapName"]);
			
			row.transform.Find("Mode").GetComponent<UILabel>().text = (string)room.customProperties["GameMode"];
			row.transform.Find("Players").GetComponent<UILabel>().text = room.playerCount + " / " + room.maxPlayers;
			
			// Full rooms get no join button.
			if (room.playerCount == room.maxPlayers) {
				row.transform.Find("JoinButton").gameObject.SetActive(false);
			}
			
			roomListTable.Add (row);
		}
		
		roomListRow.SetActive(false);
	}
	
	/// <summary>
	/// Publishes the local player's Photon data before any join or create: name, level (at least
	/// 1), the "Spectators" team, zeroed kills, deaths and souls, and the current skin id of each
	/// equipped weapon.
	/// </summary>
	void SetPhotonPlayerData() {
		PhotonNetwork.playerName = GlobalManager.Instance.profile.PlayerName;
		
		int myLevel = GlobalManager.Instance.profile.Level > 0 ? GlobalManager.Instance.profile.Level : 1;
		PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "Player Level", myLevel } }, null, false);
		
		PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "TeamName", "Spectators" } }, null, false);
		PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "Kills", 0 } }, null, false);
		PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "Deaths", 0 } }, null, false);
		PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "Souls", 0 } }, null, false);
		
		PlayerProfile profile = GlobalManager.Instance.profile;
		for (int i = 0; i < profile.weapons.Length; i++) {
			if (profile.weapons[i].equipped > 0) {
				
				GameObject currentWeaponModel = FindWeaponModel(profile.weapons[i].weaponName);
				if (currentWeaponModel) {
					WeaponSkins weaponSkins = currentWeaponModel.GetComponent<WeaponSkins>();
					if (weaponSkins) {
						// One key per weapon, "WeaponSkin" plus the weapon name, holding that
						// model's current skin id.
						PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "WeaponSkin" + weaponSkins.WeaponName, weaponSkins.CurrentSkinId } }, null, false);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Returns the first model whose name equals the weapon name, or null when none matches.
	/// </summary>
	GameObject FindWeaponModel(string _weaponName) {
		GameObject foundWeapon = null;
		foreach (GameObject go in modelWeaponsList) {
			bool isSelected = go.name == _weaponName;
			if (isSelected) {
				foundWeapon = go;
				break;
			}
		}
		return foundWeapon;
	}
	
	/// <summary>
	/// Loads the scene named in the room's MapName property.
	/// </summary>
	void OnJoinedRoom() {
		MonoBehaviour.print ("Joined room: " + (string)PhotonNetwork.room.customProperties["MapName"]);

		// We load the level with the given name. We can load it in every case, because the master client is always in the same scene.
		StartCoroutine(LoadMap((string)PhotonNetwork.room.customProperties["MapName"]));
	}
	
	void OnJoinedLobby() {
		MonoBehaviour.print ("Joined master server");
	}
	
	/// <summary>
	/// Leaving a room lets the menu start a new join or create.
	/// </summary>
	void OnLeftRoom() {
		connectingToRoom = false;
	}
	
	void OnPhotonJoinRoomFailed() {
		MonoBehaviour.print ("Failed on connecting to room");
		
		connectingToRoom = false;
	}
	
	/// <summary>
	/// Lets the global manager mark this client as the host.
	/// </summary>
	void OnCreatedRoom() {
		GlobalManager.Instance.OnHostGame();
		
		Debug.Log("OnCreatedRoom");
	}
	
	void OnPhotonCreateRoomFailed() {
		MonoBehaviour.print ("Failed on creating room");
		
		connectingToRoom = false;
	}
	
	void OnPhotonPlayerConnected() {
		MonoBehaviour.print ("Player connected");
	}
	
	/// <summary>
	/// On connecting, leaves any room still held from before and clears the pending-room flag.
	/// </summary>
	void OnConnectedToPhoton() {
		MonoBehaviour.print ("We connected to Photon Cloud");
		if (PhotonNetwork.room != null) {
			PhotonNetwork.LeaveRoom(true);
		}
		connectingToRoom = false;
	}
	
	void OnDisconnectedFromPhoton() {
		MonoBehaviour.print ("We disconencted from Photon Cloud");
	}
	
	void OnConnectionFail() {
	}
	
	/// <summary>
	/// Fallback when quick play finds no open room: creates a room with a random DM or TDM mode on
	/// a random map, using the create panel's max players, and waits on the search panel.
	/// </summary>
	void OnPhotonRandomJoinFailed() {
		UnityEngine.Random.InitState((int)Time.realtimeSinceStartup + DateTime.Now.Second + DateTime.Now.Millisecond + DateTime.Now.Minute);
		string roomName = "Room" + UnityEngine.Random.Range(1111, 9999).ToString();
		// Random.Range(0, 2) returns 0 or 1, so the two modes are equally likely.
		string gameMode = UnityEngine.Random.Range(0, 2) == 0 ? "DM" : "TDM";
		int roundDuration = 300;
		
		PhotonNetwork.player.name = GlobalManager.Instance.profile.PlayerName;
		ExitGames.Client.Photon.Hashtable customProps = new ExitGames.Client.Photon.Hashtable() { 
			{ "MapName", allMaps[UnityEngine.Random.Range(0, allMaps.Count)] },
			{ "RoundDuration", roundDuration }, 
			{ "GameMode", gameMode },
			{ "DoubleSpeed", doubleSpeed.value ? 1 : 0 },
			{ "DoubleJumpForce", doubleJumpForce.value ? 1 : 0 },
			{ "DoubleArmor", doubleArmor.value ? 1 : 0},
		};
		string[] lobbyProps = { "MapName", "RoundDuration", "GameMode", "DoubleSpeed", "DoubleJumpForce", "DoubleArmor"};
		
		RoomOptions options = new RoomOptions() { 
			isVisible = true, 
			isOpen = true, 
			maxPlayers = (byte)createMaxPlayersValue, 
			
			customRoomProperties = customProps, 
			
			customRoomPropertiesForLobby = lobbyProps
		};
		
		GlobalManager.Instance.OnlineGame = true;
		SetPhotonPlayerData();
		
		PhotonNetwork.CreateRoom(roomName, options, null);
		
		connectingToRoom = true;
		
		m_matchMakingState = eMatchMakingState.JOINING_ROOM;
		
		connectingOnlineLabel.text = ScriptLocalization.Get("Joining room") + "...";
		StartCoroutine(SetPanel(searchMatchPanel, currentPanel));
	}
	
	/// <summary>
	/// Blocks new starts, pauses Photon message dispatch during the scene switch (Start turns it
	/// back on), shows the loading panel, waits one scaled second, then loads the scene by name.
	/// </summary>
	IEnumerator LoadMap (string sceneName) {
		connectingToRoom = true;
		
		PhotonNetwork.isMessageQueueRunning = false;
		upBarPanel.Hide();
		StartCoroutine(SetPanel(loadingPanel, currentPanel));
		yield return new WaitForSeconds(1);
		
		Application.LoadLevel(sceneName);
		
		Debug.Log("Loading complete");
	}
	
	////////////////////////////////////
	///EventsManager support
	private void TryRegisterOrLogin(bool idnet = true, bool autologin = false, bool register = false, bool online = true) {
		string username = GlobalManager.Instance.profile.PlayerName;
		
		if (idnet == false) {
			username = PlayerPrefs.GetString("Username", string.Empty);
			if (username.Contains("Shooter") == false) {
				username = "Shooter" + UnityEngine.Random.Range(1111, 9999).ToString();
			}
		}
		
		connectingProfile = true;
		StartCoroutine(GlobalManager.Instance.RequestRegisterData(username, idnet, autologin, register, online));
	}
	
	/// <summary>
	/// Reacts to STATISTICS_LOADED by moving to the main panel, hiding the old panel at once, then
	/// refreshing the top bar and the menu character.
	/// </summary>
	private void OnEvent(EventsManager sender, GameEventArgs _event) {
		switch(_event.nType) {
		case eEventType.STATISTICS_LOADED: {
			
				if (firstLaunch) {
					firstLaunch = false;
				}
				
				StartCoroutine(SetPanel(mainPanel, currentPanel, false, false, true));
				RefreshUpBarData();
				UpdateMenuCharacterArmor();
			}
			break;
		default:
			break;
		}
	}
	
	/// <summary>
	/// Shows one child per body part on the menu character: a child whose name contains a part
	/// prefix is active only when its full name equals the chosen piece. Before stats load the
	/// "_02" pieces are used. After that, pieces come from GlobalDefines arrays indexed by the
	/// active armor id: class 0 for clothing parts, class 1 for the head.
	/// </summary>
	void UpdateMenuCharacterArmor() {
		string ammo = "ammo_02";
		string body = "body_02";
		string hand = "hand_02";
		string masks = "head_02";
		string pants = "pants_02";
		string shoes = "shoes_02";
		
		PlayerProfile profile = GlobalManager.Instance.profile;
		if (profile.statisticsLoaded) {
			int activeArmorIdClothes = profile.GetActiveArmorIdByClass(0);
			int activeArmorIdMask = profile.GetActiveArmorIdByClass(1);
			
			ammo = GlobalDefines.g_ArmorAmmo[activeArmorIdClothes];
			body = GlobalDefines.g_ArmorBody[activeArmorIdClothes];
			hand = GlobalDefines.g_ArmorHand[activeArmorIdClothes];
			masks = GlobalDefines.g_ArmorMasks[activeArmorIdMask];
			pants = GlobalDefines.g_ArmorPants[activeArmorIdClothes];
			shoes = GlobalDefines.g_ArmorShoes[activeArmorIdClothes];
		}
		
		for (int j = 0; j < menuMarine.transform.childCount; j++) {
			Transform childTransform = menuMarine.transform.GetChild(j);
			
			if (childTransform.gameObject.name.Contains("ammo_")) {
				childTransform.gameObject.SetActive(childTransform.gameObject.name == ammo);
			}
			else if (childTransform.gameObject.name.Contains("body_")) {
				childTransform.gameObject.SetActive(childTransform.gameObject.name == body);
			}
			else if (childTransform.gameObject.name.Contains("hand_")) {
				childTransform.gameObject.SetActive(childTransform.gameObject.name == hand);
			}
			else if (childTransform.gameObject.name.Contains("head_")) {
				childTransform.gameObject.SetActive(childTransform.gameObject.name == masks);
			}
			else if (childTransform.gameObject.name.Contains("pants_")) {
				childTransform.gameObject.SetActive(childTransform.gameObject.name == pants);
			}
			else if (childTransform.gameObject.name.Contains("shoes_")) {
				childTransform.gameObject.SetActive(childTransform.gameObject.name == shoes);
			}
		}
	}
	
	public void OnNameLabelClicked() {
	}
	
	/// <summary>
	/// Saves a name of two or more characters, updates the top bar and the options field, and
	/// returns to the main panel. A shorter name only returns to the main panel.
	/// </summary>
	public void OnChangeUsername() {
		if (namePopupInput.value != null &&
		    namePopupInput.value.Length > 1) {
			GlobalManager.Instance.profile.PlayerName = namePopupInput.value;
			PlayerPrefs.SetString("Username", GlobalManager.Instance.profile.PlayerName);
			RefreshUpBarData();
			
			StartCoroutine(SetPanel(mainPanel, currentPanel));
			
			optionsPlayerNameInput.value = GlobalManager.Instance.profile.PlayerName;
		}
		else {
			//invalid name
			StartCoroutine(SetPanel(mainPanel, currentPanel));
		}
	}

	public void OnBrandingY8Click() {
	}

	public void OnBrandingIDNetClick() {
	}

	public void OnGalraTixClick() {
	}

	public void OnCrazyGamesClick() {
	}
}
