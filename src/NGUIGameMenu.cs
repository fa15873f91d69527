using UnityEngine;

/// <summary>
/// The in-match HUD: health, the pick-up hint and the list of recent actions. The static setters
/// write to the HUD of the current match and do nothing when there is none. Escape ends the match.
/// </summary>
public class NGUIGameMenu : MonoBehaviour
{
    public static NGUIGameMenu Instance;

    public UILabel hpLabel;
    public UILabel lowerInfoLabel;
    public UILabel actionsInfoLabel;

    /// <summary>Name of the menu scene that the match goes back to; set by the scene.</summary>
    public string menuSceneName;

    void Awake()
    {
        Instance = this;
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
            EndMatch();
    }

    /// <summary>
    /// Saves the profile and goes back to the menu scene; online, the room is left first and the
    /// menu loads once it is.
    /// </summary>
    public static void EndMatch()
    {
        GlobalManager.Instance.SaveData();
        if (GlobalManager.Instance.OnlineGame)
            PhotonNetwork.LeaveRoom();
        else
            Application.LoadLevel(Instance.menuSceneName);
    }

    void OnLeftRoom()
    {
        Application.LoadLevel(menuSceneName);
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public static void SetPlayerHp(int hp)
    {
        if (Instance != null && Instance.hpLabel != null)
            Instance.hpLabel.text = hp.ToString();
    }

    public static void SetLowerInfoText(string text)
    {
        if (Instance != null && Instance.lowerInfoLabel != null)
            Instance.lowerInfoLabel.text = text;
    }

    public static void SetActionsInfoText(string text)
    {
        if (Instance != null && Instance.actionsInfoLabel != null)
            Instance.actionsInfoLabel.text = text;
    }
}
