/*
 * Plays a weapon's legacy Animation clips and slides the weapon between its start pose and a
 * lowered offset when it is drawn or put away. Awake caches the Animation component and the start
 * local position. takeIn and takeOut start their clips and call SetState, which snaps the position
 * and arms a timer. Update counts that timer down to interpolate the position. Fire and Reloading
 * restart their clips, and an empty clip name skips playback.
 */
using UnityEngine;



[AddComponentMenu("FPS system/Weapon System/WeaponAnimation")]
public class WeaponAnimation : MonoBehaviour
{
    public string Idle = "Idle";
    public string Reload = "Reload";
    public string Shoot = "Fire";
    public string TakeIn = "TakeIn";
    public string TakeOut = "TakeOut";
    public float FireAnimationSpeed = 1.0f;
    public float TakeInOutSpeed = 1.0f;

    /// <summary>
    /// Length in seconds of the draw and put-away slide; both states start their countdown from
    /// this value.
    /// </summary>
    private float m_animSwitchTimer = 0.2f; 
    /// <summary>
    /// Offset added to the start position to get the lowered pose, here 0.14 units down and 0.14
    /// back.
    /// </summary>
    public Vector3 TakeInOutDelta = new Vector3(0f, -0.14f, -0.14f);
    private string PlayThis;
    private FPScontroller motor;
    private GameObject player;
    private Animation animationComp;

    public enum WeapAnimState
    {
        IDLE = 0,
        TAKE_IN,
        TAKE_OUT,
    }
    private WeapAnimState m_state = WeapAnimState.IDLE; 
    private Vector3 m_localStartPosition;
    private float m_stateAnimTimer = 0.0f; 
    

    public void Awake()
    {
        animationComp = GetComponent<Animation>();

        if (Idle.Length > 0)
        {
            animationComp.Play(Idle);
            animationComp.wrapMode = WrapMode.Once;
        }

        // Captured once, and every later position is computed from it, so any other move of this
        // transform is overwritten while a slide runs.
        m_localStartPosition = transform.localPosition; 
    }

    public void SetState(WeapAnimState state) 
    {
        m_state = state;

        switch (m_state)
        { 
            case WeapAnimState.IDLE:
                transform.localPosition = m_localStartPosition;
                m_stateAnimTimer = 0.0f;
                break;

            // Drawing starts from the lowered pose, and Update then lerps back up to the start
            // position.
            case WeapAnimState.TAKE_IN:
                transform.localPosition = m_localStartPosition + TakeInOutDelta;
                m_stateAnimTimer = m_animSwitchTimer;
                break;

            case WeapAnimState.TAKE_OUT:
                transform.localPosition = m_localStartPosition;
                m_stateAnimTimer = m_animSwitchTimer;
                break;
        }
    }

    public void Update() 
    {
        switch (m_state)
        {
            case WeapAnimState.IDLE:
                break;

            case WeapAnimState.TAKE_IN:
                if (m_stateAnimTimer > 0.0f)
                {
                    m_stateAnimTimer -= Time.deltaTime;
                    m_stateAnimTimer = Mathf.Clamp(m_stateAnimTimer, 0.0f, m_animSwitchTimer);
                }
                // Turns the remaining time into progress, e.g. 0.1 left of 0.2 gives 0.5, halfway
                // up.
                float lerpfactorin = 1.0f - m_stateAnimTimer / m_animSwitchTimer;

                transform.localPosition = Vector3.Lerp(m_localStartPosition + TakeInOutDelta, m_localStartPosition, lerpfactorin);

                // The clamp lets the timer reach exactly 0, giving a factor of 1, so IDLE restores
                // the start position.
                if (lerpfactorin >= 1.0f)
                {
                    SetState(WeapAnimState.IDLE);
                }
                break;

            case WeapAnimState.TAKE_OUT:
                if (m_stateAnimTimer > 0.0f)
                {
                    m_stateAnimTimer -= Time.deltaTime;
                    m_stateAnimTimer = Mathf.Clamp(m_stateAnimTimer, 0.0f, 1.0f);
                }
                // TAKE_OUT has no exit here, so the weapon stays lowered until SetState is called
                // again.
                float lerpfactorout = 1.0f - m_stateAnimTimer / m_animSwitchTimer;
                transform.localPosition = Vector3.Lerp(m_localStartPosition, m_localStartPosition + TakeInOutDelta, lerpfactorout);
                break;
        }
    }

    public void Fire()
    {
        if (Shoot.Length > 0)
        {
            animationComp.Rewind(Shoot);
            animationComp[Shoot].speed = FireAnimationSpeed;
            animationComp.Play(Shoot);
        }
    }

    public void Reloading(float reloadTime)
    {
        if (Reload.Length > 0)
        {
            // Stopping first makes a repeated reload restart from the clip's beginning.
            animationComp.Stop(Reload);

            // Scales playback so the clip fills reloadTime, e.g. a 2 s clip over a 1 s reload
            // plays at speed 2; reloadTime must be positive.
            animationComp[Reload].speed = animationComp[Reload].clip.length / reloadTime;
            animationComp.Rewind(Reload);
            animationComp.Play(Reload);
        }
    }

    public void takeIn()
    {
        if (TakeIn.Length > 0)
        {
            animationComp.Rewind(TakeIn);

            animationComp[TakeIn].speed = TakeInOutSpeed;
            animationComp[TakeIn].time = 0f;
            animationComp.Play(TakeIn);
        }
        // The state changes even without a clip, so the position slide still runs.
        SetState(WeapAnimState.TAKE_IN);
    }

    public void takeOut()
    {
        if (TakeOut.Length > 0)
        {
            animationComp.Rewind(TakeOut);

            animationComp[TakeOut].speed = TakeInOutSpeed;
            animationComp[TakeOut].time = 0f;
            animationComp.Play(TakeOut);
        }
        SetState(WeapAnimState.TAKE_OUT);
    }
}
