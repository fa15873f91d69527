using UnityEngine;

/// <summary>
/// Bot settings; GameManager picks the difficulty from the match's weapon mode.
/// </summary>
public class AIController : MonoBehaviour
{
    public enum AiDifficulty
    {
        EASY,
        NORMAL,
        HARD
    }

    public AiDifficulty difficulty = AiDifficulty.NORMAL;
}
