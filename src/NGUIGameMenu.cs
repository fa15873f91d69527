using UnityEngine;

/// <summary>
/// The in-match HUD: health, the pick-up hint and the list of recent actions. The static setters
/// write to the HUD of the current match and do nothing when there is none.
/// </summary>
public class NGUIGameMenu : MonoBehaviour
{
    public static NGUIGameMenu Instance;

    public UILabel hpLabel;
    public UILabel lowerInfoLabel;
    public UILabel actionsInfoLabel;

    void Awake()
    {
        Instance = this;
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
