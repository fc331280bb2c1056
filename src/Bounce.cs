/*
 * Makes an object bob vertically with iTween. MoveUp tweens it up by m_BounceHeight with ease-out.
 * On completion iTween calls MoveDown by name, which tweens it back down with ease-in and, when
 * m_Loop is set, chains to MoveUp again. Start stops any running tween and snaps the object back
 * to the position saved in Awake before bouncing. When m_PlayOnAwake is off, Awake sets
 * m_SkipStartMessage so that Unity's own Start call is swallowed once, and later explicit Start
 * calls play normally.
 */
using UnityEngine;
using System.Collections;

public class Bounce : MonoBehaviour
{
    [SerializeField] private bool m_Loop = false;
    [SerializeField] private float m_BounceHeight = 50.0f;
    [SerializeField] private float m_BounceSpeed = 30.0f;
    [SerializeField] private bool m_UseLocalPosition = true;
    [SerializeField] private bool m_PlayOnAwake = true;

    private Vector3 m_InitialPosition;
    private bool m_SkipStartMessage = false;

    private void Awake()
    {
        // Captured once, in the same space (local or world) that Stop restores and the tweens move
        // in.
        m_InitialPosition = m_UseLocalPosition ? this.transform.localPosition : this.transform.position;

        if (m_PlayOnAwake)
        {
            Start();
        }
        else
        {
            m_SkipStartMessage = true;
        }
    }

    public void Start()
    {
        if (m_SkipStartMessage)
        {
            m_SkipStartMessage = false;
            return;
        }

        Stop();
        MoveUp();
    }

    public void Stop()
    {
        iTween.Stop(this.gameObject);

        if (m_UseLocalPosition)
        {
            transform.localPosition = m_InitialPosition;
        }
        else
        {
            transform.position = m_InitialPosition;
        }
    }

    private void MoveUp()
    {
        // The target is offset from the current position, not from m_InitialPosition. For example,
        // a height of 50 from y=10 tweens to 60, and MoveDown then subtracts 50 to return to 10.
        Vector3 moveTo = (m_UseLocalPosition ? this.transform.localPosition : this.transform.position) + new Vector3(0.0f, m_BounceHeight, 0.0f);
        Hashtable moveArgs = new Hashtable();
        {
            moveArgs.Add("islocal", m_UseLocalPosition);
            moveArgs.Add("position", moveTo);
            // Speed rather than time, so a larger m_BounceHeight makes each half of the bounce
            // take longer.
            moveArgs.Add("speed", m_BounceSpeed);
            moveArgs.Add("easetype", iTween.EaseType.easeOutQuad);
            // iTween looks this method up by its string name on the target object, so renaming
            // MoveDown or MoveUp silently breaks the chain.
            moveArgs.Add("oncomplete", "MoveDown");
            moveArgs.Add("oncompletetarget", this.gameObject);
        }
        iTween.MoveTo(this.gameObject, moveArgs);
    }

    private void MoveDown()
    {
        Vector3 moveTo = (m_UseLocalPosition ? this.transform.localPosition : this.transform.position) - new Vector3(0.0f, m_BounceHeight, 0.0f);
        Hashtable moveArgs = new Hashtable();
        {
            moveArgs.Add("islocal", m_UseLocalPosition);
            moveArgs.Add("position", moveTo);
            moveArgs.Add("speed", m_BounceSpeed);
            moveArgs.Add("easetype", iTween.EaseType.easeInQuad);

            if (m_Loop)
            {
                moveArgs.Add("oncomplete", "MoveUp");
                moveArgs.Add("oncompletetarget", this.gameObject);
            }
        }
        iTween.MoveTo(this.gameObject, moveArgs);
    }
}
