/// <summary>
/// Names three game events: statistics loaded, a player dead and a player hit.
/// </summary>
public enum eEventType
{
    STATISTICS_LOADED,
    PLAYER_DEAD,
    PLAYER_HIT
}
