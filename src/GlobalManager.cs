/*
 * Holds one scene-wide manager, reachable through the static Instance, that forwards gameplay
 * events to the player profile, counts a kill streak for voice barks and unlocks Steam
 * achievements by display name. An unlock starts an eight-second timer that Update counts down
 * while OnGUI draws the achievement name in the top-right corner. Anti-cheat detector handlers are
 * attached in Start and removed in OnDestroy. A detection sets a flag that makes OnGUI black out
 * the screen. Login is a coroutine that resets the profile, waits briefly in real time and records
 * success.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Steamworks;
using System.Collections;

public class GlobalManager : MonoBehaviour {
    #region Variables
    /// <summary>
    /// Assigned in Awake. The static UnlockAchievement writes popup state through it, so an
    /// instance must have awoken before any unlock succeeds.
    /// </summary>
    public static GlobalManager Instance;

	public static bool AI_ENABLED = true;
	public static bool TEST_BUILD = false;
	public static bool PLAYER_INVULNERABLE = false;
	public bool OnlineGame = true;
	/// <summary>
	/// Set by the memory, preferences and assembly detection handlers. Nothing in this class clears
	/// it, so once set, the OnGUI overlay stays up.
	/// </summary>
	private bool injectionDetected = false;
	private bool speedHackDetected = false;
	public Texture2D blackTex;

	public PlayerProfile profile;
	public GameResources resources;
	public MissionsManager missions;
	public GiftManager gifts;

	public string serverRequestType = string.Empty;
	/// <summary>
	/// True from the start of RequestRegisterData until its wait finishes. A new request that finds
	/// it true first stops the pending coroutine.
	/// </summary>
	public bool waitingForServer = false;
	public string serverResponse = string.Empty;

	public bool isLoggedIn = false;
	public bool autologinCheck = false;
	public GameObject MyPlayerInstance;
	#endregion

	private int streakKills = 0;

	public class Achievement
	{
		public Achievement( string n, string k )
		{
			name = n;
			key = k;
		}

		public string name;
		public string key;
	};

	/// <summary>
	/// Looked up by display name in UnlockAchievement. The key is the Steam achievement identifier,
	/// and an entry with an empty key is skipped.
	/// </summary>
	private static Achievement[] achievementsList =
	{
		new Achievement("First Blood", "ACH_FIRST_BLOOD"),
		new Achievement("10 Kills", "ACH_10_KILLS"),
		new Achievement("20 Kills", "ACH_20_KILLS"),
		new Achievement("30 Kills", "ACH_30_KILLS"),
		new Achievement("40 Kills", "ACH_40_KILLS"),
		new Achievement("50 Kills", "ACH_50_KILLS"),
		new Achievement("100 Kills", "ACH_100_KILLS"),
		new Achievement("First death", "ac5a377819245b8d9bf4"),
		new Achievement("Collect gift", "c749e1139861e0d126ff"),
		new Achievement("Complete mission", "8c46e86d0e5a2068f654"),
		new Achievement("Multiplayer win", "df790d2f7ba5e47ddefa"),
		new Achievement("Weapon mastery", "0332157aa59f91c8b6fe"),
	};
    private Achievement showAchievementPopup = null;
    /// <summary>
    /// Seconds left to show the popup. UnlockAchievement sets it to 8, and Update lowers it each
    /// frame.
    /// </summary>
    private float achievementPopupTime = 0.0f;

    #region MonoBehaviour Overrides
    private void Awake() {
        Instance = this;
    }

    private void Start() {
		// Handlers attached here are removed in OnDestroy. The speed handler may also remove
		// itself after its first detection.
		AntiCheatTools.CheatDetection.CheatDetector.sDebugging = false;
		AntiCheatTools.CheatDetection.CheatDetector.OnDetectMemoryModification += OnDetectMemoryModification;
		AntiCheatTools.CheatDetection.CheatDetector.OnDetectPreferencesForging += OnDetectPreferencesForging;
		AntiCheatTools.CheatDetection.CheatDetector.OnDetectSpeedModifications += OnDetectSpeedModifications;
		AntiCheatTools.CheatDetection.CheatDetector.OnDetectAssemblyInjections += OnDetectAssemblyInjections;
    }

    /// <summary>
    /// Does nothing when Steam is not initialised. Every entry whose name matches exactly (the
    /// culture-sensitive CompareTo) is checked, so duplicate names would set several keys.
    /// </summary>
    public static void UnlockAchievement( string name ) {

        if ( SteamManager.Initialized )
		{
			foreach( Achievement a in achievementsList ) {
				if ( a.key.Length > 0 &&
					 a.name.CompareTo( name ) == 0 )
				{
					bool unlocked;
					// Only an achievement that Steam reports as readable and still locked is set
					// and stored. Unlocking the same name again therefore shows no second popup.
					if ( SteamUserStats.GetAchievement( a.key, out unlocked ) &&
						 unlocked == false )
					{
						SteamUserStats.SetAchievement( a.key );
						SteamUserStats.StoreStats();
						Instance.showAchievementPopup = a;
						Instance.achievementPopupTime = 8.0f;
					}
				}
			}
		}
    }

    private void OnDestroy() {
		AntiCheatTools.CheatDetection.CheatDetector.OnDetectMemoryModification -= OnDetectMemoryModification;
		AntiCheatTools.CheatDetection.CheatDetector.OnDetectPreferencesForging -= OnDetectPreferencesForging;
		AntiCheatTools.CheatDetection.CheatDetector.OnDetectSpeedModifications -= OnDetectSpeedModifications;
		AntiCheatTools.CheatDetection.CheatDetector.OnDetectAssemblyInjections -= OnDetectAssemblyInjections;
    }

    private void Update() {
        if (achievementPopupTime > 0.0f)
            achievementPopupTime -= Time.deltaTime;
    }
    #endregion

    #region Hooks
    public void OnDeath() {
        streakKills = 0;

        UnlockAchievement("First death");
    }

    public void OnKill() {
        profile.OnKill();
        streakKills++;
        // Example: the first and second kills after a death give the plain kill bark. The third
        // and later kills give the multi-kill bark until OnDeath resets the count.
        VOManager.Instance.BarkEvent(streakKills < 3 ? VOManager.eBark.BARK_KILL_ENEMY : VOManager.eBark.BARK_KILL_ENEMY_MULTI);
    }
    public void OnPistolKill() { profile.OnPistolKill(); }
    public void OnSniperKill() { profile.OnSniperKill(); }
    public void OnRPGKill() { profile.OnRPGKill(); }
    public void OnJoinGame() {
        profile.OnJoinGame();
    }
    public void OnRoundEnded() { profile.OnRoundEnded(); }

    public void ResetData() { profile.ResetData(); }
    public void OnHostGame() {
        profile.OnHostGame();
    }

    #region No-Sync
    public void OnNewSPGame() {
    }

    public void LoadData(bool onlyPlayerPrefs) {
        profile.LoadData(onlyPlayerPrefs);
    }

    private void OnGUI() {
        if(achievementPopupTime > 0.0f) {
            if( achievementPopupTime > 8.0f ) {
                achievementPopupTime = 8.0f;
            }
            Color oldColour = GUI.color;
            GUI.color = new Color(168.0f / 255.0f, 206.0f / 255.0f, 244.0f / 255.0f);
            // The label box sits at the top right. On a 1920x1080 screen it starts at x 1632, y
            // 10.8 and is 288 by 108 pixels.
            GUI.Label(new Rect(0.85f * Screen.width, 0.01f * Screen.height, Screen.width * 0.15f, Screen.height * 0.1f),
                "" + showAchievementPopup.name + "\nAchievement Unlocked!");
            GUI.color = oldColour;

            if(achievementPopupTime <= 0.0f) {
                achievementPopupTime = 0.0f;
                showAchievementPopup = null;
            }
        }


		// Drawn after the popup, so the black texture and the warning cover it along with the
		// whole screen.
		if (injectionDetected || speedHackDetected)
		{
			GUI.color = Color.black;
			GUI.DrawTexture (new Rect (0, 0, Screen.width, Screen.height), blackTex);

			GUI.color = Color.red;
			GUI.Label (new Rect (0, 0, Screen.width, Screen.height), "Hack detected");
			GUI.color = Color.white;
		}
    }
	#endregion

	#endregion

	private void OnDetectMemoryModification(object cheatedObject)
    {
        injectionDetected = true;
		Debug.LogWarning("A data in the memory has been changed! The associated datatype is " + cheatedObject.ToString() + "\nBut do not worry, the value has not been changed for real! Only the fake!");
    }

    private void OnDetectPreferencesForging(object cheatedObject)
    {
        injectionDetected = true;
		Debug.LogWarning("A PlayerPrefsProtected value has been changed! The associated key is " + cheatedObject.ToString());
    }

    private void OnDetectSpeedModifications(object cheatedObject)
    {
        speedHackDetected = true;
		Debug.LogWarning("The time has been changed! This game is now passing time, which is multiplicated by " + cheatedObject.ToString());
        // The handler unsubscribes itself, so the speed warning is logged once. The flag stays
        // set.
        AntiCheatTools.CheatDetection.CheatDetector.OnDetectSpeedModifications -= OnDetectSpeedModifications;
    }

    private void OnDetectAssemblyInjections(object cheatedObject)
    {
        injectionDetected = true;
		Debug.LogWarning("A assembly has been injected!");
    }

	/// Networking handling

	public IEnumerator RequestRegisterData( string username, bool idnetLogin, bool autologin, bool register, bool online )
	{
		// StopAllCoroutines ends every coroutine on this component, not only an earlier register
		// request.
		if (waitingForServer)
			StopAllCoroutines();
		
		ResetData();

		waitingForServer = true;
		serverRequestType = "Register";
		autologinCheck = autologin;

		// WaitForSecondsRealtime ignores Time.timeScale, so the wait completes even when the time
		// scale is zero.
		yield return new WaitForSecondsRealtime( 0.1f );

		profile.PlayerName = username;
		isLoggedIn = true;

		serverResponse = "Success";
		// Clearing waitingForServer after the name, login flag and response are set marks the
		// request as finished only once its results are in place.
		waitingForServer = false;
		autologinCheck = false;
	}

	public void SaveData()
	{
		profile.SaveData( false );
	}

	public void LogOut()
	{
		if (isLoggedIn )
		{
			ResetData();
			isLoggedIn = false;
			profile.PlayerName = string.Empty;

		}
	}
}
