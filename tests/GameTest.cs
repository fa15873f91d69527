using System;
using System.IO;
using UnityEngine;
using Xunit;

// The engine stand-in is one process-wide world, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from an empty engine with a PlayerPrefs file of its own, Photon reset and Steam off.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string PrefsFile = Path.Combine(Path.GetTempPath(), "fps-test-" + Guid.NewGuid().ToString("N") + ".prefs");

    protected GameTest()
    {
        Environment.SetEnvironmentVariable("PLAYERPREFS_FILE", PrefsFile);
        UseSteam(null);
        Engine.Reset();
        PhotonNetwork.ResetStandIn();
        I2.Loc.LocalizationManager.CurrentLanguage = "English";
    }

    /// <summary>Turns the Steam stand-in on with this persona, or off with null.</summary>
    protected static void UseSteam(string persona)
    {
        Environment.SetEnvironmentVariable("STEAM_STANDIN_USER", persona);
        Steamworks.SteamAPI.ResetStandIn();
    }

    /// <summary>Loads the menu scene as the start does and runs frames until the loading panel is gone.</summary>
    protected static NGUIMainMenu StartMenu()
    {
        Scenes.StartMenu();
        Settle(60);
        return NGUIMainMenu.Instance;
    }

    /// <summary>Quits and starts again with the same PlayerPrefs file, as a second run of the game would.</summary>
    protected static NGUIMainMenu Restart()
    {
        Engine.Reset();
        PhotonNetwork.ResetStandIn();
        return StartMenu();
    }

    /// <summary>Runs frames, then more while the menu's loading panel shows.</summary>
    protected static void Settle(int frames = 60)
    {
        Engine.Run(frames);
        for (int i = 0; i < 600 && NGUIMainMenu.Instance != null && NGUIMainMenu.Instance.loadingPanel.gameObject.activeSelf; i++)
            Engine.Step();
    }

    protected static GameObject Find(string path)
    {
        GameObject go = Program.FindActive(path);
        Assert.True(go != null, "no active " + path);
        return go;
    }

    /// <summary>Clicks an active NGUI button as a user would and lets the menu settle.</summary>
    protected static void Click(string path)
    {
        Assert.True(Find(path).GetComponent<UIButton>().Click(), "refused click on " + path);
        Settle();
    }

    protected static string Label(string path)
    {
        return Find(path).GetComponent<UILabel>().text;
    }

    public virtual void Dispose()
    {
        Engine.Reset();
        File.Delete(PrefsFile);
    }
}
