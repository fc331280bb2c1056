/*
 * Adds percentage thresholds to a request progression meter. The thresholds come from the
 * StarMeterThresholds config entry, or 50 and 75 by default, and each is shown by a marker cloned
 * from a template. Initialize builds the markers and m_ThresholdKeys, which GetMeterProgression,
 * FillToNextProgression and TryRevealMarkers all depend on. Each threshold the adjusted ratio has
 * passed counts as one extra progression step, and filling aims at the next unreached threshold.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ThresholdProgressionMeter : RequestProgressionMeter
{
    private const string CONFIG_KEY_PROGRESSION_THRESHOLDS = "StarMeterThresholds";

    private static readonly List<int> DEFAULT_THRESHOLDS = new List<int>(new int[] { 50, 75 });

    [SerializeField]
    [Header("Marker to Clone")]
	private ProgressionMarker m_OriginalMarker;

    private IList<int> m_ThresholdKeys;
    /// <summary>
    /// Keyed by threshold percent, so a repeated value keeps only its first marker.
    /// </summary>
    private Dictionary<int, ProgressionMarker> m_ThresholdMarkers = new Dictionary<int, ProgressionMarker>();

	/// <summary>
	/// Example: with thresholds 50 and 75 and the adjusted ratio past both scaled values, this
	/// returns the base count plus two.
	/// </summary>
	public override int GetMeterProgression()
	{
		int progression = base.GetMeterProgression();

        for (int i = 0; i < m_ThresholdKeys.Count; i++)
        {
            if (GetAdjustedRatio(CurrentProgression) >= m_ThresholdKeys[i] * PERCENT_TO_RATIO)
            {
                progression++;
            }
        }

		return progression;
	}

	public override void FillToNextProgression()
	{
        // Stays at a full meter when every threshold has been passed; otherwise it becomes the
        // first key, in list order, not yet reached.
        float nextThreshold = 1f;
        for (int i = 0; i < m_ThresholdKeys.Count; i++)
        {
            if (GetAdjustedRatio(CurrentProgression) < m_ThresholdKeys[i] * PERCENT_TO_RATIO)
            {
                nextThreshold = m_ThresholdKeys[i] * PERCENT_TO_RATIO;
                break;
            }
        }

		OnRequestFilled(GetProgressRequiredForNextThreshold(nextThreshold));
	}

	protected override void Initialize()
	{
        base.Initialize();
        m_ThresholdMarkers.Clear();

        List<int> thresholds = DEFAULT_THRESHOLDS;
        // Only an ArrayList config is used, with each entry converted by Convert.ToInt32; any
        // other value keeps the defaults.
        ArrayList thresholdConfigs = ConfigurationManager.Instance.GetObjectValue(CONFIG_KEY_PROGRESSION_THRESHOLDS) as ArrayList;
        if (thresholdConfigs != null)
        {
            thresholds.Clear();
            for (int i = 0; i < thresholdConfigs.Count; i++)
            {
                thresholds.Add(Convert.ToInt32(thresholdConfigs[i]));
            }
        }

        for (int i = 0; i < thresholds.Count; i++)
        {
            // Keeps values from 0 up to 99 and skips duplicates: a config of 25, 25, 100, -5
            // yields a single marker at 25.
            if (thresholds[i] >= 0 && thresholds[i] < 100 && !m_ThresholdMarkers.ContainsKey(thresholds[i]))
            {
                ProgressionMarker thresholdMarker = CloneOriginalMarker();
                PositionProgressionMarker(thresholdMarker, thresholds[i] * PERCENT_TO_RATIO);
                m_ThresholdMarkers.Add(thresholds[i], thresholdMarker);
            }
        }

        m_ThresholdKeys = new List<int>(m_ThresholdMarkers.Keys).AsReadOnly();
	}

	protected override void TryRevealMarkers()
	{
		base.TryRevealMarkers();

        for (int i = 0; i < m_ThresholdKeys.Count; i++)
        {
            // Uses the drawn clipping ratio rather than the adjusted one, so a marker is revealed
            // once the drawn fill reaches it.
            if (CurrentClippingRatio >= m_ThresholdKeys[i] * PERCENT_TO_RATIO)
            {
                RevealMarker(m_ThresholdMarkers[m_ThresholdKeys[i]]);
            }
        }
	}

	protected override bool IsMarkerRevealing()
	{
		if (base.IsMarkerRevealing())
		{
			return true;
		}
		else if (m_ThresholdKeys != null)
		{
            for (int i = 0; i < m_ThresholdKeys.Count; i++)
            {
                if (m_ThresholdMarkers[m_ThresholdKeys[i]].CurrentState == ProgressionMarker.eState.REVEALING)
                {
                    return true;
                }
            }
        }

        return false;
	}

    private ProgressionMarker CloneOriginalMarker()
    {
        // The clone joins the template's parent with its local position and scale, and takes the
        // template's local angles as its world angles. It also drops the (Clone) name suffix and
        // is switched on even if the template is inactive.
        ProgressionMarker newMarker = UnityEngine.Object.Instantiate(m_OriginalMarker) as ProgressionMarker;
        newMarker.name = newMarker.name.Replace("(Clone)", string.Empty);
        newMarker.transform.parent = m_OriginalMarker.transform.parent;
        newMarker.transform.localPosition = m_OriginalMarker.transform.localPosition;
        newMarker.transform.eulerAngles = m_OriginalMarker.transform.localEulerAngles;
        newMarker.transform.localScale = m_OriginalMarker.transform.localScale;
        newMarker.gameObject.SetActive(true);

        return newMarker;
    }
}
