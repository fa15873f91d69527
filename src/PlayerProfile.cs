/*
 * Keeps the local player's progress and syncs it between PlayerPrefs and Steam user stats and
 * leaderboards; that progress is name, kills, XP and level, cash, gift markers, mission progress,
 * and per-slot weapon and armor state. Most persisted values have an underscore-prefixed twin
 * holding the last value read or written, so SaveData writes only what changed and sends only the
 * changed groups to Steam. Start waits 0.1 seconds, then registers Steam callbacks, requests the
 * current stats and looks up two leaderboards. When stats arrive, PlayerPrefs are loaded and
 * merged with the remote values, and a remote snapshot with more XP replaces cash, gear and
 * missions. Weapon and armor upgrades travel to Steam packed as base-6 and base-3 digits.
 */
using System;
using UnityEngine;
using Steamworks;

public class PlayerProfile : MonoBehaviour {
	/// <summary>
	/// Its defaults match the profile fields below: Xp -1 means not yet read, mission progress
	/// starts at 1 and the gift id at -1.
	/// </summary>
	public class StatisticsData {
		public int			TotalKills;
		public int			Cash;
		public int			Xp = -1;
		public int			WeaponHash;
		public int			ArmorHash;
		public int			MissionProgressOne = 1;
		public int			MissionProgressTwo = 1;
		public int			MissionProgressThree = 1;
		public int			IdNetGiftCollected = -1;
	}
	
	public bool			statisticsLoaded;
	public bool			hasJustLeveledUp;
	public string		PlayerName;
	/// <summary>
	/// Each underscore twin holds the value last loaded from or saved to PlayerPrefs; SaveData
	/// compares the pair to decide what to write, so set only the unprefixed field from game code.
	/// </summary>
	public int			TotalKills, _TotalKills;
	/// <summary>
	/// -1 marks XP as not yet read; GetXp, GetLevel and AddXp then pull it from PlayerPrefs on
	/// first use.
	/// </summary>
	public int			Xp = -1, _Xp = -1;
	public int			Level = -1;
	public int			Cash, _Cash;
	public int			LevelGiftCollected = -1, _LevelGiftCollected = -1;
	public int			DailyGiftDayOfYear = -1, _DailyGiftDayOfYear = -1;
	public int			IdNetGiftCollected = -1, _IdNetGiftCollected = -1;
	public int			MissionProgressOne = 1, _MissionProgressOne = 1;
	public int			MissionProgressTwo = 1, _MissionProgressTwo = 1;
	public int			MissionProgressThree = 1, _MissionProgressThree = 1;
	/// <summary>
	/// Per-round counters for the weapon achievements; they are never persisted and are zeroed by
	/// OnJoinGame, OnRoundEnded and ResetData.
	/// </summary>
	private int			PistolKills;
	private int			SniperKills;
	private int			RPGKills;
	public class ProfileWeapon {
		public bool		unlocked;
		/// <summary>
		/// Nonzero means equipped; the defaults give the first weapon 2 and the second 1.
		/// </summary>
		public int		equipped;
		public int		upgrade;
		public string	weaponName = string.Empty;
		
		public ProfileWeapon(string _name, bool _unlocked, int _equipped, int _upgrade) {
			weaponName = _name;
			unlocked = _unlocked;
			equipped = _equipped;
			upgrade = _upgrade;
		}
	}
	/// <summary>
	/// Order matters: the array index is the suffix of the WeaponShop PlayerPrefs keys and the
	/// digit position in GetWeapHash, so inserting or reordering entries remaps saved data.
	/// </summary>
	public ProfileWeapon[] weapons = new ProfileWeapon[] {
		new ProfileWeapon("Pistol", true, 2, 1),
		new ProfileWeapon("Smg", true, 1, 1),
		new ProfileWeapon("Minigun", true, 0, 0),
		new ProfileWeapon("Shotgun", true, 0, 0),
		new ProfileWeapon("PDR", true, 0, 0),
		new ProfileWeapon("Pulser", true, 0, 0),
		new ProfileWeapon("Revolver", true, 0, 0),
		new ProfileWeapon("Slugger", true, 0, 0),
		new ProfileWeapon("Smg2", true, 0, 0),
		new ProfileWeapon("Sniper", true, 0, 0),
		new ProfileWeapon("HMG", true, 0, 0),
		new ProfileWeapon("Grenade", true, 0, 0),
	};
	/// <summary>
	/// Separate instances from weapons, so SaveData's per-slot comparisons see edits made to
	/// weapons; both arrays must keep the same length and order.
	/// </summary>
	public ProfileWeapon[] _weapons = new ProfileWeapon[] {
		new ProfileWeapon("Pistol", true, 2, 1),
		new ProfileWeapon("Smg", true, 1, 1),
		new ProfileWeapon("Minigun", true, 0, 0),
		new ProfileWeapon("Shotgun", true, 0, 0),
		new ProfileWeapon("PDR", true, 0, 0),
		new ProfileWeapon("Pulser", true, 0, 0),
		new ProfileWeapon("Revolver", true, 0, 0),
		new ProfileWeapon("Slugger", true, 0, 0),
		new ProfileWeapon("Smg2", true, 0, 0),
		new ProfileWeapon("Sniper", true, 0, 0),
		new ProfileWeapon("HMG", true, 0, 0),
		new ProfileWeapon("Grenade", true, 0, 0),
	};
		/// <summary>
		/// armorClass 0 holds the Armor entries and 1 the Mask entries, and armorId is the position
		/// within that class; equipped and upgrade above 0 mark the active piece.
		/// </summary>
		public class ProfileArmor {
		public int		equipped;
		public int		upgrade;
		public int		armorClass;
		public int		armorId;
		public string	armorName = string.Empty;
		
		public ProfileArmor(string _name, int _equipped, int _upgrade, int _armorClass, int _armorId) {
			armorName = _name;
			equipped = _equipped;
			upgrade = _upgrade;
			armorClass = _armorClass;
			armorId = _armorId;
		}
	}
	/// <summary>
	/// Index order is the ArmorShop key suffix and the base-3 digit position in GetArmorHash;
	/// Armor1 and Mask3 are the default pieces.
	/// </summary>
	public ProfileArmor[] armors = new ProfileArmor[] {
		new ProfileArmor("Armor1", 1, 1, 0, 0),
		new ProfileArmor("Armor2", 0, 0, 0, 1),
		new ProfileArmor("Armor3", 0, 0, 0, 2),
		new ProfileArmor("Armor4", 0, 0, 0, 3),
		new ProfileArmor("Armor5", 0, 0, 0, 4),
		
		new ProfileArmor("Mask1", 0, 0, 1, 0),
		new ProfileArmor("Mask2", 0, 0, 1, 1),
		new ProfileArmor("Mask3", 1, 1, 1, 2),
		new ProfileArmor("Mask4", 0, 0, 1, 3),
		new ProfileArmor("Mask5", 0, 0, 1, 4),
	};
	public ProfileArmor[] _armors = new ProfileArmor[] {
		new ProfileArmor("Armor1", 1, 1, 0, 0),
		new ProfileArmor("Armor2", 0, 0, 0, 1),
		new ProfileArmor("Armor3", 0, 0, 0, 2),
		new ProfileArmor("Armor4", 0, 0, 0, 3),
		new ProfileArmor("Armor5", 0, 0, 0, 4),
		
		new ProfileArmor("Mask1", 0, 0, 1, 0),
		new ProfileArmor("Mask2", 0, 0, 1, 1),
		new ProfileArmor("Mask3", 1, 1, 1, 2),
		new ProfileArmor("Mask4", 0, 0, 1, 3),
		new ProfileArmor("Mask5", 0, 0, 1, 4),
	};

	/// <summary>
	/// Compared against the game id in each Steam stats callback so callbacks for other apps are
	/// ignored.
	/// </summary>
	private CGameID 						m_GameID;
	private CallResult<LeaderboardFindResult_t> m_LeaderboardFindResult;
	/// <summary>
	/// Valid only while foundLeaderboard is true; SaveData checks the flag before uploading.
	/// </summary>
	[NonSerialized]		public SteamLeaderboard_t	leaderboard;
	[NonSerialized]		public bool					foundLeaderboard;
	private CallResult<LeaderboardFindResult_t> m_KillsLeaderboardFindResult;
	[NonSerialized]		public SteamLeaderboard_t	killsLeaderboard;
	[NonSerialized]		public bool					foundKillsLeaderboard;

	private bool						m_bRequestedStats;
	protected Callback<UserStatsReceived_t> m_UserStatsReceived;
	protected Callback<UserStatsStored_t> m_UserStatsStored;
	protected Callback<UserAchievementStored_t> m_UserAchievementStored;

	/// <summary>
	/// The short delay runs DelayStart after other Start methods, giving the Steam manager time to
	/// initialise; without Steam nothing is registered and the profile runs on PlayerPrefs alone.
	/// </summary>
	void Start() {
		Invoke("DelayStart", 0.1F);
	}
	
	private void DelayStart() {
		if (!SteamManager.Initialized)
			return;

		// Built before the callbacks so the game id check in each handler has a value to compare.
		m_GameID = new CGameID(SteamUtils.GetAppID());

		m_UserStatsReceived = Callback<UserStatsReceived_t>.Create(OnUserStatsReceived);
		m_UserStatsStored = Callback<UserStatsStored_t>.Create(OnUserStatsStored);
		m_UserAchievementStored = Callback<UserAchievementStored_t>.Create(OnAchievementStored);

		// Load stats and achievements
		m_bRequestedStats = SteamUserStats.RequestCurrentStats();
		
		// Set up the leaderboards
		{
			m_LeaderboardFindResult = CallResult<LeaderboardFindResult_t>.Create(OnLeaderboardFind);
			// Binds the async lookup handle to OnLeaderboardFind; the result arrives later through
			// Steam callbacks.
			m_LeaderboardFindResult.Set(SteamUserStats.FindLeaderboard("Main"), null);
		}
		{
			m_KillsLeaderboardFindResult = CallResult<LeaderboardFindResult_t>.Create(OnKillsLeaderboardFind);
			m_KillsLeaderboardFindResult.Set(SteamUserStats.FindLeaderboard("Kills"), null);
		}
	}

	/// <summary>
	/// A failed or missing lookup only clears foundLeaderboard, which stops SaveData from uploading
	/// level scores.
	/// </summary>
	private void OnLeaderboardFind(LeaderboardFindResult_t pCallback, bool bIOFailure) {
		if (bIOFailure || pCallback.m_bLeaderboardFound == 0) {
			foundLeaderboard = false;
		}
		else {
			leaderboard = pCallback.m_hSteamLeaderboard;
			foundLeaderboard = true;
		}
	}
	
	/// <summary>
	/// Same as OnLeaderboardFind, for the board that receives TotalKills.
	/// </summary>
	private void OnKillsLeaderboardFind(LeaderboardFindResult_t pCallback, bool bIOFailure) {
		if (bIOFailure || pCallback.m_bLeaderboardFound == 0) {
			foundKillsLeaderboard = false;
		}
		else {
			killsLeaderboard = pCallback.m_hSteamLeaderboard;
			foundKillsLeaderboard = true;
		}
	}

	//-----------------------------------------------------------------------------
	// Purpose: Received stats and achievements from Steam
	//-----------------------------------------------------------------------------
	private void OnUserStatsReceived(UserStatsReceived_t pCallback) {
		if (!SteamManager.Initialized)
			return;

		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID) {
			if (EResult.k_EResultOK == pCallback.m_eResult) {
				Debug.Log("Received stats and achievements from Steam\n");
				
				// load stats and stuff
				LoadData(true);
				// load the user's display name here
				PlayerName = SteamFriends.GetPersonaName();
				
				// Kills merge by taking the larger count, whatever the XP comparison below
				// decides.
				int realTotalKills = 0;
				if (SteamUserStats.GetStat("stat_kills", ref realTotalKills)) {
					TotalKills = Mathf.Max(TotalKills, realTotalKills);
				}
				
				int realXp = 0;
				if (SteamUserStats.GetStat("stat_xp", ref realXp)) {
					// The remote snapshot wins as a whole only when its XP is higher. Example:
					// local 500, remote 1200 gives Xp 1200 and Level 2; level gifts up to 2 and
					// today's daily gift are marked collected and the gift list is cleared.
					if (GetXp() < realXp) {
						Xp = Mathf.Max(Xp, realXp);
						Level = GetLevel();
						LevelGiftCollected = GetLevel();
						DailyGiftDayOfYear = DateTime.Now.DayOfYear;
						// refresh gifts
						GlobalManager.Instance.gifts.arrGifts.Clear();
						
						int realCash = 0;
						if (SteamUserStats.GetStat("stat_cash", ref realCash)) {
							// Cash is replaced, not maxed, because it rises and falls with
							// spending.
							Cash = realCash;
						}
						
						int realWeap = 0;
						if (SteamUserStats.GetStat("stat_weap", ref realWeap)) {
							// Upgrades are merged digit by digit and never lowered; equip and
							// unlock state stay local.
							UnpackWeapHash(realWeap);
						}
						
						int realArmor = 0;
						if (SteamUserStats.GetStat("stat_armor", ref realArmor)) {
							UnpackArmorHash(realArmor);
						}
						
						int realMissionOne = 0;
						if (SteamUserStats.GetStat("stat_mission_one", ref realMissionOne)) {
							MissionProgressOne = Mathf.Max(MissionProgressOne, realMissionOne);
						}
						
						int realMissionTwo = 0;
						if (SteamUserStats.GetStat("stat_mission_two", ref realMissionTwo)) {
							MissionProgressTwo = Mathf.Max(MissionProgressTwo, realMissionTwo);
						}
						
						int realMissionThree = 0;
						if (SteamUserStats.GetStat("stat_mission_three", ref realMissionThree)) {
							MissionProgressThree = Mathf.Max(MissionProgressThree, realMissionThree);
						}
						
						// Writes PlayerPrefs only, so the merged values are not uploaded back to
						// Steam here.
						SaveData(true);
						if (NGUIMainMenu.Instance) {
							NGUIMainMenu.Instance.RefreshUpBarData();
							NGUIMainMenu.Instance.MenuPanel_UpdateGUI();
						}
					}
				}
			} else {
				Debug.Log("RequestStats - failed, " + pCallback.m_eResult);
			}
		}
	}

	//-----------------------------------------------------------------------------
	// Purpose: Our stats data was stored!
	//-----------------------------------------------------------------------------
	private void OnUserStatsStored(UserStatsStored_t pCallback) {
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID) {
			if (EResult.k_EResultOK == pCallback.m_eResult) {
				Debug.Log("StoreStats - success");
			} else if (EResult.k_EResultInvalidParam == pCallback.m_eResult) {
				// One or more stats we set broke a constraint. They've been reverted,
				// and we should re-iterate the values now to keep in sync.
				Debug.Log("StoreStats - some failed to validate");
				// Fake up a callback here so that we re-load the values.
				UserStatsReceived_t callback = new UserStatsReceived_t();
				callback.m_eResult = EResult.k_EResultOK;
				callback.m_nGameID = (ulong)m_GameID;
				// The faked callback reruns the merge, so rejected values are reread from Steam
				// and only applied where the normal merge rules pick them.
				OnUserStatsReceived(callback);
			} else {
				Debug.Log("StoreStats - failed, " + pCallback.m_eResult);
			}
		}
	}
	//-----------------------------------------------------------------------------
	// Purpose: An achievement was stored
	//-----------------------------------------------------------------------------
	private void OnAchievementStored(UserAchievementStored_t pCallback) {
		// we may get callbacks for other games' stats arriving, ignore them
		if ((ulong)m_GameID == pCallback.m_nGameID) {
			// A max progress of 0 marks a full unlock rather than a progress update.
			if (0 == pCallback.m_nMaxProgress) {
				Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' unlocked!");
			} else {
				Debug.Log("Achievement '" + pCallback.m_rgchAchievementName + "' progress callback, (" + pCallback.m_nCurProgress + "," + pCallback.m_nMaxProgress + ")");
			}
		}
	}
	
	/// <summary>
	/// Each threshold uses equality, so it fires once when the count reaches it; LoadData with
	/// false covers counts that passed a threshold earlier.
	/// </summary>
	public void OnKill() {
		TotalKills ++;
		if (TotalKills == 1) {
			GlobalManager.UnlockAchievement("First Blood");
		}
		if (TotalKills == 10) {
			GlobalManager.UnlockAchievement("10 Kills");
		}
		if (TotalKills == 20) {
			GlobalManager.UnlockAchievement("20 Kills");
		}
		if (TotalKills == 30) {
			GlobalManager.UnlockAchievement("30 Kills");
		}
		if (TotalKills == 40) {
			GlobalManager.UnlockAchievement("40 Kills");
		}
		if (TotalKills == 50) {
			GlobalManager.UnlockAchievement("50 Kills");
		}
		if (TotalKills == 100) {
			GlobalManager.UnlockAchievement("100 Kills");
		}
	}
	
	/// <summary>
	/// Needs five pistol kills within one round, since the counter is zeroed at join and round end.
	/// </summary>
	public void OnPistolKill() {
		PistolKills ++;
		if (PistolKills == 5) {
			GlobalManager.UnlockAchievement("Classic shooter");
		}
	}
	public void OnSniperKill() {
		SniperKills ++;
		if (SniperKills == 4) {
			GlobalManager.UnlockAchievement("Hitman");
		}
	}
	public void OnRPGKill() {
		RPGKills ++;
		if (RPGKills == 6) {
			GlobalManager.UnlockAchievement("Bombastic");
		}
	}
	
	public void OnJoinGame() {
		PistolKills = 0;
		SniperKills = 0;
		RPGKills = 0;
	}
	public void OnRoundEnded() {
		PistolKills = 0;
		SniperKills = 0;
		RPGKills = 0;
	}
	
	/// <summary>
	/// Resets memory only and leaves the twins untouched, so the next SaveData sees every changed
	/// value as dirty and writes it.
	/// </summary>
	public void ResetData() {
		TotalKills = 0;
		PistolKills = 0;
		SniperKills = 0;
		RPGKills = 0;
		Xp = 0;
		Level = 1;
		LevelGiftCollected = 1;
		DailyGiftDayOfYear = -1;
		IdNetGiftCollected = -1;
		Cash = 0;
		MissionProgressOne = 1;
		MissionProgressTwo = 1;
		MissionProgressThree = 1;
		
		for (int i = 0; i < weapons.Length; i ++) {
			// Only the first two weapons stay unlocked, matching the array and LoadData defaults.
			weapons[i].unlocked = (i <= 1);
			weapons[i].equipped = (i == 0 ? 2 : (i == 1 ? 1 : 0));
			weapons[i].upgrade = (weapons[i].unlocked ? 1 : 0);
		}
		
		for (int a = 0; a < armors.Length; a ++) {
			if (armors[a].armorName == "Armor1" || armors[a].armorName == "Mask3") {
				armors[a].equipped = 1;
				armors[a].upgrade = 1;
			} else {
				armors[a].equipped = 0;
				armors[a].upgrade = 0;
			}
		}
	}
	
	public void OnHostGame() {
	}
	
	/// <summary>
	/// With onlyPlayerPrefs true, only values are read; with false, it also raises
	/// STATISTICS_LOADED and unlocks kill achievements already earned.
	/// </summary>
	public void LoadData(bool onlyPlayerPrefs) {
		PlayerName = PlayerPrefs.GetString("Username", string.Empty);
		if (PlayerName.Length < 2) {
			// Names shorter than two characters get a generated one, stored at once so it stays
			// the same next launch; Random.Range with ints excludes 9999.
			PlayerName = "Shooter" + UnityEngine.Random.Range(1111, 9999).ToString();
			PlayerPrefs.SetString("Username", PlayerName);
		}
		
		// Kills and mission progress keep the larger of memory and PlayerPrefs, while XP, gift
		// markers and cash are overwritten.
		TotalKills = Mathf.Max(TotalKills, PlayerPrefs.GetInt("TotalKills", 0));
		_TotalKills = TotalKills;
		
		Xp = PlayerPrefs.GetInt("MaskedForcesPlayerXp", 0);
		_Xp = Xp;
		// Recomputed right after Xp is replaced, because Level is cached and not derived on read.
		Level = GetLevel();
		
		LevelGiftCollected = PlayerPrefs.GetInt("LevelGiftCollected", 1);
		_LevelGiftCollected = LevelGiftCollected;
		DailyGiftDayOfYear = PlayerPrefs.GetInt("DailyGiftDayOfYear", -1);
		_DailyGiftDayOfYear = DailyGiftDayOfYear;
		IdNetGiftCollected = PlayerPrefs.GetInt("IdNetGiftCollected", -1);
		_IdNetGiftCollected = IdNetGiftCollected;
		
		Cash = PlayerPrefs.GetInt("MaskedForcesCash");
		_Cash = Cash;
		
		MissionProgressOne = Mathf.Max(MissionProgressOne, PlayerPrefs.GetInt("MissionProgressOne", 1));
		_MissionProgressOne = MissionProgressOne;
		MissionProgressTwo = Mathf.Max(MissionProgressTwo, PlayerPrefs.GetInt("MissionProgressTwo", 1));
		_MissionProgressTwo = MissionProgressTwo;
		MissionProgressThree = Mathf.Max(MissionProgressThree, PlayerPrefs.GetInt("MissionProgressThree", 1));
		_MissionProgressThree = MissionProgressThree;
		
		for (int i = 0; i < weapons.Length; i ++) {
			// The defaults reproduce the starting loadout, so a fresh install yields the same
			// values as the array initializers.
			weapons[i].unlocked = PlayerPrefs.GetInt("WeaponShop_Unlocked_" + i, (i <= 1) ? 1 : 0)>0;
			_weapons[i].unlocked = weapons[i].unlocked;
			weapons[i].equipped = PlayerPrefs.GetInt("WeaponShop_Equipped_" + i, (i == 0 ? 2 : (i == 1 ? 1 : 0)));
			_weapons[i].equipped = weapons[i].equipped;
			weapons[i].upgrade = PlayerPrefs.GetInt("WeaponShop_Upgrade_" + i, (i <= 1) ? 1 : 0);
			_weapons[i].upgrade = weapons[i].upgrade;
		}
		
		for (int i = 0; i < armors.Length; i ++) {
			// Armor has no unlock key; upgrade and equip state alone decide availability.
			bool defaultValue = armors[i].armorName == "Armor1" || armors[i].armorName == "Mask3";
			armors[i].upgrade = PlayerPrefs.GetInt("ArmorShop_Upgrade_" + i, (defaultValue ? 1 : 0));
			_armors[i].upgrade = armors[i].upgrade;
			armors[i].equipped = PlayerPrefs.GetInt("ArmorShop_Equipped_" + i, (defaultValue ? 1 : 0));
			_armors[i].equipped = armors[i].equipped;
		}
		
		if (onlyPlayerPrefs) {
			return;
		}
		
		statisticsLoaded = true;
		GameEventArgs args = new GameEventArgs(eEventType.STATISTICS_LOADED);
		EventsManager.SendEventDeferred(args);
		
		// Uses >= so achievements earned before this run are unlocked again from the stored total.
		if (TotalKills >= 1) {
			GlobalManager.UnlockAchievement("First Blood");
		}
		if (TotalKills >= 10) {
			GlobalManager.UnlockAchievement("10 Kills");
		}
		if (TotalKills >= 20) {
			GlobalManager.UnlockAchievement("20 Kills");
		}
		if (TotalKills >= 30) {
			GlobalManager.UnlockAchievement("30 Kills");
		}
		if (TotalKills >= 40) {
			GlobalManager.UnlockAchievement("40 Kills");
		}
		if (TotalKills >= 50) {
			GlobalManager.UnlockAchievement("50 Kills");
		}
		if (TotalKills >= 100) {
			GlobalManager.UnlockAchievement("100 Kills");
		}
	}
	
	/// <summary>
	/// Writes changed values to PlayerPrefs, then, unless onlyPrefs is true, posts leaderboard
	/// scores and sets Steam stats for the groups flagged dirty.
	/// </summary>
	public void SaveData(bool onlyPrefs = false) {
		bool dirtyXp = false;
		bool dirtyKills = false;
		bool dirtyCash = false;
		bool dirtyWeapon = false;
		bool dirtyArmor = false;
		bool dirtyMission = false;
		// Written every call, having no twin to compare against.
		PlayerPrefs.SetString("Username", PlayerName);
		if (_TotalKills != TotalKills) {
			_TotalKills = TotalKills;
			PlayerPrefs.SetInt("TotalKills", TotalKills);
			dirtyKills = true;
		}
		if (_Xp != Xp) {
			_Xp = Xp;
			PlayerPrefs.SetInt("MaskedForcesPlayerXp", Xp);
			dirtyXp = true;
		}
		// Gift markers set no dirty flag; they live only in PlayerPrefs.
		if (_LevelGiftCollected != LevelGiftCollected) {
			_LevelGiftCollected = LevelGiftCollected;
			PlayerPrefs.SetInt("LevelGiftCollected", LevelGiftCollected);
		}
		if (_DailyGiftDayOfYear != DailyGiftDayOfYear) {
			_DailyGiftDayOfYear = DailyGiftDayOfYear;
			PlayerPrefs.SetInt("DailyGiftDayOfYear", DailyGiftDayOfYear);
		}
		if (_IdNetGiftCollected != IdNetGiftCollected) {
			_IdNetGiftCollected = IdNetGiftCollected;
			PlayerPrefs.SetInt("IdNetGiftCollected", IdNetGiftCollected);
		}
		if (_Cash != Cash) {
			_Cash = Cash;
			PlayerPrefs.SetInt("MaskedForcesCash", Cash);
			dirtyCash = true;
		}
		
		if (_MissionProgressOne != MissionProgressOne) {
			_MissionProgressOne = MissionProgressOne;
			PlayerPrefs.SetInt("MissionProgressOne", MissionProgressOne);
			dirtyMission = true;
		}
		if (_MissionProgressTwo != MissionProgressTwo) {
			_MissionProgressTwo = MissionProgressTwo;
			PlayerPrefs.SetInt("MissionProgressTwo", MissionProgressTwo);
			dirtyMission = true;
		}
		if (_MissionProgressThree != MissionProgressThree) {
			_MissionProgressThree = MissionProgressThree;
			PlayerPrefs.SetInt("MissionProgressThree", MissionProgressThree);
			dirtyMission = true;
		}
		
		for (int i = 0; i < weapons.Length; i ++) {
			if (_weapons[i].unlocked != weapons[i].unlocked) {
				_weapons[i].unlocked = weapons[i].unlocked;
				PlayerPrefs.SetInt("WeaponShop_Unlocked_" + i, (weapons[i].unlocked ? 1 : 0));
				dirtyWeapon = true;
			}
			if (_weapons[i].equipped != weapons[i].equipped) {
				_weapons[i].equipped = weapons[i].equipped;
				PlayerPrefs.SetInt("WeaponShop_Equipped_" + i, weapons[i].equipped);
				dirtyWeapon = true;
			}
			if (_weapons[i].upgrade != weapons[i].upgrade) {
				_weapons[i].upgrade = weapons[i].upgrade;
				PlayerPrefs.SetInt("WeaponShop_Upgrade_" + i, weapons[i].upgrade);
				dirtyWeapon = true;
			}
		}
		
		for (int i = 0; i < armors.Length; i ++) {
			if (_armors[i].equipped != armors[i].equipped) {
				_armors[i].equipped = armors[i].equipped;
				PlayerPrefs.SetInt("ArmorShop_Equipped_" + i, armors[i].equipped);
				dirtyArmor = true;
			}
			if (_armors[i].upgrade != armors[i].upgrade) {
				_armors[i].upgrade = armors[i].upgrade;
				PlayerPrefs.SetInt("ArmorShop_Upgrade_" + i, armors[i].upgrade);
				dirtyArmor = true;
			}
		}
		
		// Flushes to disk before any Steam work, so local progress persists even when Steam is
		// unavailable.
		PlayerPrefs.Save();
		
		if (onlyPrefs) {
			return;
		}
		
		// write stats and leaderboard scores
		
		if (SteamManager.Initialized && foundLeaderboard && dirtyXp) {
			// The Main board receives the level, not raw XP; KeepBest leaves a higher stored score
			// in place.
			SteamUserStats.UploadLeaderboardScore(this.leaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, GetLevel(), null, 0);
		}
		
		if (SteamManager.Initialized && foundKillsLeaderboard && dirtyKills) {
			SteamUserStats.UploadLeaderboardScore(this.killsLeaderboard, ELeaderboardUploadScoreMethod.k_ELeaderboardUploadScoreMethodKeepBest, TotalKills, null, 0);
		}
		
		if (SteamManager.Initialized) {
			if (dirtyKills && SteamUserStats.SetStat("stat_kills", TotalKills)) {
				// stat kills changed
			}
			if (dirtyXp && SteamUserStats.SetStat("stat_xp", Xp)) {
				// stat xp changed
			}
			if (dirtyCash && SteamUserStats.SetStat("stat_cash", Cash)) {
				// stat cash changed
			}
			// Computed every call, but sent only when a weapon slot changed.
			int weapHash = GetWeapHash();
			if (dirtyWeapon && SteamUserStats.SetStat("stat_weap", weapHash)) {
				// stat weap changed
			}
			int armorHash = GetArmorHash();
			if (dirtyArmor && SteamUserStats.SetStat("stat_armor", armorHash)) {
				// stat armor changed
			}
			// The three missions share one flag, so a change to any sends all three.
			if (dirtyMission && SteamUserStats.SetStat("stat_mission_one", MissionProgressOne)) {
				// stat mission 1 changed
			}
			if (dirtyMission && SteamUserStats.SetStat("stat_mission_two", MissionProgressTwo)) {
				// stat mission 2 changed
			}
			if (dirtyMission && SteamUserStats.SetStat("stat_mission_three", MissionProgressThree)) {
				// stat mission 3 changed
			}
		}
	}
	
	/// <summary>
	/// Reloads from PlayerPrefs only while Xp is still the -1 sentinel.
	/// </summary>
	public int GetXp() {
		if (Xp < 0) {
			Xp = PlayerPrefs.GetInt("MaskedForcesPlayerXp", 0);
			Level = GetLevel();
		}
		return Xp;
	}
	
	/// <summary>
	/// Does not set hasJustLeveledUp, unlike AddXp.
	/// </summary>
	public void SetXp(int _xp) {
		Xp = _xp;
		Level = GetLevel();
	}
	
	public void AddXp(int _xp) {
		if (Xp < 0) {
			Xp = PlayerPrefs.GetInt("MaskedForcesPlayerXp", 0);
		}
		// Level is the cached field. The flag is set on any level gain and is not cleared in this
		// class.
		int oldLevel = Level;
		Xp += _xp;
		Level = GetLevel();
		if (oldLevel < Level) {
			hasJustLeveledUp = true;
		}
	}
	
	/// <summary>
	/// XP needed to reach level _level + 1, which is 500·L·(L+1). Example: L=1 gives 1000, L=2
	/// gives 3000, L=3 gives 6000.
	/// </summary>
	public int GetXpForLevel(int _level) {
		return Mathf.FloorToInt((2000f + (_level - 1) * 1000f) * _level / 2f);
	}
	
	public int GetLevel() {
		if (Xp < 0) {
			Xp = PlayerPrefs.GetInt("MaskedForcesPlayerXp", 0);
		}
		// Solves 500·f·(f+1) = Xp for f, inverting GetXpForLevel. Example: Xp 1000 gives
		// sqrt(9,000,000) = 3000, so f = 1 and level 2; Xp 999 stays level 1.
		float fLevel = (-1000f + Mathf.Sqrt(1000f*1000f + 8000f * Xp)) / 2000f;
		int level = 1 + Mathf.FloorToInt(fLevel);
		// Levels are capped at 500.
		return Mathf.Min(level, 500);
	}
	
	/// <summary>
	/// Same formula as GetLevel for any XP value, without touching the profile.
	/// </summary>
	public int GetLevelForXp(int _xp) {
		float fLevel = (-1000f + Mathf.Sqrt(1000f*1000f + 8000f * _xp)) / 2000f;
		int level = 1 + Mathf.FloorToInt(fLevel);
		return Mathf.Min(level, 500);
	}
	
	public int GetCash() {
		return Cash;
	}
	
	public void AddCash(int _cash) {
		Cash += _cash;
	}
	
	/// <summary>
	/// Deducts only when cash covers the price; otherwise cash is unchanged and the caller gets
	/// false.
	/// </summary>
	public bool BuyItem(int price) {
		if (Cash >= price) {
			Cash -= price;
			return true;
		}
		return false;
	}
	
	/// <summary>
	/// Returns the live entry, so edits through it are picked up by SaveData; null if no name
	/// matches.
	/// </summary>
	public ProfileWeapon GetProfileWeaponByName(string weaponName) {
		foreach (ProfileWeapon pw in weapons) {
			if (pw.weaponName == weaponName) {
				return pw;
			}
		}
		return null;
	}
	
	public ProfileArmor GetProfileArmorByName(string armorName) {
		foreach (ProfileArmor armor in armors) {
			if (armor.armorName == armorName) {
				return armor;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns the first armor of that class that is both upgraded and equipped; with none, it
	/// falls back to the default piece's id, 0 for Armor1 or 2 for Mask3.
	/// </summary>
	public int GetActiveArmorIdByClass(int _class) {
		for (int i = 0; i < armors.Length; i ++) {
			if (armors[i].upgrade > 0 && armors[i].equipped > 0 && armors[i].armorClass == _class) {
				return armors[i].armorId;
			}
		}
		return _class == 0 ? 0 : 2;
	}
	
	public string GetActiveArmorNameByClass(int _class) {
		for (int i = 0; i < armors.Length; i ++) {
			if (armors[i].upgrade > 0 && armors[i].equipped > 0 && armors[i].armorClass == _class) {
				return armors[i].armorName;
			}
		}
		return _class == 0 ? "Armor1" : "Mask3";
	}
	
	/// <summary>
	/// Each weapon's upgrade is one base-6 digit at its index, so upgrades must stay within 0 to 5
	/// to unpack intact. Example: Pistol 1 and Smg 1 give 1 + 6 = 7.
	/// </summary>
	private int GetWeapHash() {
		int weapHash = 0;
		int mod = 6;
		for (int i = 0; i < weapons.Length; i ++) {
			weapHash += (int)Mathf.Pow(mod, i) * weapons[i].upgrade;
		}
		return weapHash;
	}

	/// <summary>
	/// Reads the base-6 digits back from the lowest up. Upgrades only ever rise, because each slot
	/// takes the larger of its local and remote values. Stops once what is left of the value is
	/// zero, not at a zero digit, so trailing zero digits leave their weapons untouched.
	/// </summary>
	private void UnpackWeapHash(int weapHash) {
		int mod = 6;
		int i = 0;
		while (weapHash > 0) {
			int digit = weapHash % mod;
			weapons[i].upgrade = Mathf.Max(weapons[i].upgrade, digit);
			weapHash /= mod;
			i ++;
		}
	}
	
	/// <summary>
	/// Same packing in base 3, so armor upgrades must stay within 0 to 2. Example: the defaults,
	/// Armor1 at index 0 and Mask3 at index 7, give 1 + 2187 = 2188.
	/// </summary>
	private int GetArmorHash() {
		int armorHash = 0;
		int mod = 3;
		for (int i = 0; i < armors.Length; i ++) {
			armorHash += (int)Mathf.Pow(mod, i) * armors[i].upgrade;
		}
		return armorHash;
	}
	
	/// <summary>
	/// Mirrors UnpackWeapHash in base 3: each digit can only raise the matching armor's upgrade.
	/// </summary>
	private void UnpackArmorHash(int armorHash) {
		int mod = 3;
		int i = 0;
		while (armorHash > 0) {
			int digit = armorHash % mod;
			armors[i].upgrade = Mathf.Max(armors[i].upgrade, digit);
			armorHash /= mod;
			i ++;
		}
	}
}
