// Stand-in for Steamworks.NET's SteamManager sample script: Steam is initialised when the setting STEAM_STANDIN_USER names a persona.
using Steamworks;
using UnityEngine;

public class SteamManager : MonoBehaviour
{
    static SteamManager s_instance;

    // True when Steam is on; then one hidden DontDestroyOnLoad "SteamManager" object runs the callbacks every frame.
    public static bool Initialized
    {
        get
        {
            if (!SteamAPI.On)
                return false;
            if (s_instance == null)
            {
                GameObject go = new GameObject("SteamManager");
                go.hideFlags = HideFlags.HideInHierarchy;
                DontDestroyOnLoad(go);
                s_instance = go.AddComponent<SteamManager>();
            }
            return true;
        }
    }

    internal static void ForgetInstance()
    {
        if (s_instance != null)
            Destroy(s_instance.gameObject);
        s_instance = null;
    }

    void Awake()
    {
        if (s_instance == null)
            s_instance = this;
    }

    void Update()
    {
        SteamAPI.RunCallbacks();
    }
}
