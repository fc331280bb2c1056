/*
 * Fades a set of renderers in to their configured alpha values or out to zero, over a short or
 * zero duration, and reports completion through one optional callback.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TelraTia.Extensions;

public class SpecialEventOverlay : MonoBehaviour
{
    private const float FADE_IN_TIME = 0.75f;
    private const float FADE_OUT_TIME = 0.25f;

    [SerializeField]
    private List<sFadeInfo> m_FadeInfos = new List<sFadeInfo>();

    public void FadeInOverlay(bool immediate = false, Action onDone = null)
    {
        // onDone is attached only to the first entry's fade, so it is invoked at most once; with
        // an empty list no coroutine starts and onDone never runs.
        for (int i = 0; i < m_FadeInfos.Count; i++)
        {
            this.StartStoppableCoroutine(GenericFunctions.FadeRenderer(m_FadeInfos[i].Renderer, m_FadeInfos[i].Alpha, immediate ? 0.0f : FADE_IN_TIME, 0.0f, false, (i == 0 ? onDone : null)));
        }
    }

    public void FadeOutOverlay(bool immediate = false, Action onDone = null)
    {
        for (int i = 0; i < m_FadeInfos.Count; i++)
        {
            this.StartStoppableCoroutine(GenericFunctions.FadeRenderer(m_FadeInfos[i].Renderer, 0.0f, immediate ? 0.0f : FADE_OUT_TIME, 0.0f, false,(i == 0 ? onDone : null)));
        }
    }

    [Serializable]
    public struct sFadeInfo
    {
        public Renderer Renderer;
        public float Alpha;
    }
}
