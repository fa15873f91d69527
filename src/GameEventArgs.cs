using System;
using UnityEngine;

/// <summary>
/// One event on the EventsManager bus: its type plus free payload slots whose meaning depends on
/// the type (PLAYER_DEAD and PLAYER_HIT carry the victim's name in strParam1).
/// </summary>
public class GameEventArgs : EventArgs
{
    public eEventType nType;
    public string strParam1 = string.Empty;
    public string strParam2 = string.Empty;
    public int nParam1;
    public float fParam1;
    public GameObject obj1;

    public GameEventArgs(eEventType type)
    {
        nType = type;
    }
}
