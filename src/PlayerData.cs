/*
 * Keeps one static cPlayerData in memory and persists it to PlayerPrefs under keys built from a
 * shared prefix. The static methods forward to Instance, and setters change only memory until
 * SaveToPrefs runs.
 */
using UnityEngine;

// Player core data
class PlayerData
{
    public class cPlayerData
    {
        public string m_strPlayerName;
        public int m_nCredits;
        public int m_nProgress;
        /// <summary>
        /// Stored as an int: 1 means on and 0 means off; IsSoundEnabled treats any positive value
        /// as on.
        /// </summary>
        public int m_bEnableSound;
        /// <summary>
        /// Key prefix. The bare key is written as a marker, and loading and clearing act only when
        /// it exists.
        /// </summary>
        string m_strDataPrefs = "MaskedShooters";
    
        public cPlayerData()
        {
            Init();
        }
    
        public void Init()
        {
            m_strPlayerName = string.Empty;
            m_nCredits = 0;
            m_nProgress = 0;
            m_bEnableSound = 1;
        }
    
        /// <summary>
        /// Clears first and then writes the marker and all four values together.
        /// </summary>
        public void SaveToPrefs()
        {
            ClearPrefs();
            PlayerPrefs.SetInt(m_strDataPrefs, 1);
            PlayerPrefs.SetString(m_strDataPrefs + "$PlayerName", m_strPlayerName);
            PlayerPrefs.SetInt(m_strDataPrefs + "$credits", m_nCredits);
            PlayerPrefs.SetInt(m_strDataPrefs + "$progress", m_nProgress);
            PlayerPrefs.SetInt(m_strDataPrefs + "$sound", m_bEnableSound);
        }
    
        /// <summary>
        /// When the marker is absent, the fields keep their current in-memory values.
        /// </summary>
        public void LoadFromPrefs()
        {
            if (PlayerPrefs.HasKey(m_strDataPrefs))
            {
                m_strPlayerName = PlayerPrefs.GetString(m_strDataPrefs + "$PlayerName");
                m_nCredits = PlayerPrefs.GetInt(m_strDataPrefs + "$credits");
                m_nProgress = PlayerPrefs.GetInt(m_strDataPrefs + "$progress");
                m_bEnableSound = PlayerPrefs.GetInt(m_strDataPrefs + "$sound");
            }
        }
    
        /// <summary>
        /// Does nothing unless the marker key exists.
        /// </summary>
        public void ClearPrefs()
        {
            if (PlayerPrefs.HasKey(m_strDataPrefs))
            {
                PlayerPrefs.DeleteKey(m_strDataPrefs);
                PlayerPrefs.DeleteKey(m_strDataPrefs + "$PlayerName");
                PlayerPrefs.DeleteKey(m_strDataPrefs + "$credits");
                PlayerPrefs.DeleteKey(m_strDataPrefs + "$progress");
                PlayerPrefs.DeleteKey(m_strDataPrefs + "$sound");
            }
        }
    }
    
    public static cPlayerData Instance = new cPlayerData();
    
    public static void SaveToPrefs()
    {
        Instance.SaveToPrefs();
    }
    
    public static void LoadFromPrefs()
    {
        Instance.LoadFromPrefs();
    }
    
    /// <summary>
    /// Unlike the instance method, this also resets the in-memory fields through Init.
    /// </summary>
    public static void ClearPrefs()
    {
        Instance.ClearPrefs();
        Instance.Init();
    }
    
    public static string GetPlayerName()
    {
        return Instance.m_strPlayerName;
    }
    
    public static void SetPlayerName(string name)
    {
        Instance.m_strPlayerName = name;
    }
    
    public static void EnableSound(bool enable)
    {
        Instance.m_bEnableSound = enable ? 1 : 0;
    }
    
    public static bool IsSoundEnabled(){
        return Instance.m_bEnableSound > 0;
    }
    
    
    public static int GetProgress(){
        return Instance.m_nProgress;
    }
    
    public static void SetProgress(int progress) {
        Instance.m_nProgress = progress;
    }
    
    public static void AddProgress(int progress) {
        Instance.m_nProgress += progress;
    }
}
