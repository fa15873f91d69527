/*
 * Keeps kill messages with an expiry time, drops the expired ones every frame, and draws the rest
 * with IMGUI at the top right, one 22-pixel row each in order of arrival. A line is tinted
 * friendlyColor when the killer's team equals GameManager's friendly team name, and enemyColor
 * otherwise.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Kill feed of the offline match: each kill is listed as "killer killed victim" for
/// displayTime seconds, the newest at the bottom.
/// </summary>
public class WhoKilledWho : MonoBehaviour
{
    class KillMessage
    {
        public string text;
        public string killerTeam;
        public float shownUntil;
    }

    public float displayTime = 5;
    public Color friendlyColor = new Color(0.4f, 0.8f, 1f);
    public Color enemyColor = new Color(1f, 0.4f, 0.3f);

    private List<KillMessage> messages = new List<KillMessage>();

    public void networkAddMessage2(string killer, string victim, string verb, string killerTeam)
    {
        KillMessage message = new KillMessage();
        message.text = killer + " " + verb + " " + victim;
        message.killerTeam = killerTeam;
        // Uses scaled game time, so messages stay on screen while the game is paused at timeScale
        // zero.
        message.shownUntil = Time.time + displayTime;
        messages.Add(message);
    }

    void Update()
    {
        messages.RemoveAll(m => m.shownUntil <= Time.time);
    }

    void OnGUI()
    {
        string friendlyTeam = (GameManager.Instance != null) ? GameManager.Instance.GetFriendlyTeamName() : string.Empty;
        Color oldColor = GUI.color;
        for (int i = 0; i < messages.Count; i++)
        {
            GUI.color = (messages[i].killerTeam == friendlyTeam) ? friendlyColor : enemyColor;
            GUI.Label(new Rect(Screen.width - 310, 10 + i * 22, 300, 22), messages[i].text);
        }
        // GUI.color is restored so that later OnGUI drawing is not tinted.
        GUI.color = oldColor;
    }
}
