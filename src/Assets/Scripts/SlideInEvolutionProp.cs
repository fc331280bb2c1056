/*
 * Slides a world map prop in from a marker position. The first state places it at m_StartPosition,
 * and Reveal tweens its world position back to where it was in Awake, then turns on any Hover and
 * runs the callback. Without a marker, Reveal completes at once.
 */
using UnityEngine;
using System;
using System.Collections;

public class SlideInEvolutionProp : WorldMapEvolutionProp 
{
    [SerializeField]
    private Transform m_StartPosition = null;

    protected Vector3 m_OriginalPosition = Vector3.zero;

    [SerializeField]
    private float m_Time = 2f;

    protected void Awake()
    {
        // The world position is recorded before ShowFirstState moves the prop away, and it becomes
        // the slide's end point.
        m_OriginalPosition = transform.position;
    }

    public override void ShowFirstState(Action onDone = null)
    {
        if (m_StartPosition != null)
        {
            transform.position = m_StartPosition.position;
        }
        base.ShowFirstState(onDone);
    }

    public override void Reveal(Action onDone = null)
    {
        m_OnDone = onDone;

        if (m_StartPosition != null)
        {
            gameObject.transform.position = m_StartPosition.position;
            Hashtable options = new Hashtable();
            options.Add("position", m_OriginalPosition);
            options.Add("time", m_Time);
            options.Add("easetype", iTween.EaseType.easeInOutQuad);
            // iTween calls OnSlideInDone by name on this object, so this string must match the
            // method name.
            options.Add("oncomplete", "OnSlideInDone");
            options.Add("oncompletetarget", gameObject);
            iTween.MoveTo(gameObject, options);
        }
        else
        {
            OnSlideInDone();
        }
    }

    public override void ShowSecondState(Action onDone = null)
    {
        Hover hover = GetComponentInChildren<Hover>(true);
        if (hover != null)
        {
            hover.IsHovering = true;
        }
        base.ShowSecondState(onDone);
    }

    private void OnSlideInDone()
    {
        Hover hover = GetComponentInChildren<Hover>(true);
        if (hover != null)
        {
            hover.IsHovering = true;
        }
        if (m_OnDone != null)
        {
            m_OnDone.Invoke();
        }
    }
}
