/*
 * Plays kill announcements through the object's AudioSource, adding one if none exists; the most
 * recently awakened instance is reachable through Instance until it is destroyed.
 */
using UnityEngine;

/// <summary>
/// Plays the announcer's voice lines ("barks"). Lives on its own prefab, kept across scenes.
/// </summary>
public class VOManager : MonoBehaviour
{
    public enum eBark
    {
        BARK_KILL_ENEMY,
        BARK_KILL_ENEMY_MULTI
    }

    public static VOManager Instance;

    public AudioClip killEnemyClip;
    public AudioClip killEnemyMultiClip;

    private AudioSource audioSource;

    void Awake()
    {
        Instance = this;

        audioSource = GetComponent<AudioSource>();
        if (audioSource == null)
            audioSource = gameObject.AddComponent<AudioSource>();
    }

    void OnDestroy()
    {
        if (Instance == this)
            Instance = null;
    }

    public void BarkEvent(eBark bark)
    {
        // Any bark other than BARK_KILL_ENEMY_MULTI plays killEnemyClip; an unassigned clip plays
        // nothing.
        AudioClip clip = (bark == eBark.BARK_KILL_ENEMY_MULTI) ? killEnemyMultiClip : killEnemyClip;
        if (clip != null)
            audioSource.PlayOneShot(clip);
    }
}
