/*
 * Hands out customer props per category: each call picks a frequency tier through that category's
 * FrequencyCalculator, then takes the first allowed name from a shuffled working list for that
 * tier. Names taken are held aside until the working list falls below m_ReshufflePercentage of the
 * tier's full list, then put back and the whole list reshuffled, so props cycle without quick
 * repeats. Initialize must run before GetNextProp and rebuilds all runtime lists from m_AllProps.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[CreateAssetMenu(fileName = "CustomerPropDefinition", menuName = "ScriptableObjects/IceCreamIsland/CustomerPropDefinition", order = 0)]
public class CustomerPropDefinition : ScriptableObject
{
    public enum ePropCategory
    {
        HEAD,
        FACE,
        NECK,
        BODY
    }

    public enum ePropFrequency
    {
        VERY_COMMON,
        COMMON,
        UNCOMMON
    }
    [SerializeField]
    [RangeAttribute( 0, 1f )]
    private float m_ReshufflePercentage = .25f;
    [SerializeField]
    [Header( "Freuqency Dictionary" )]
    private PropCategoryPropFrequencyFrequencyCalculatorDictionary m_Frequencies;
    [HideInInspector]
    [SerializeField]
    private PropCategoryPropFrequencyListStringDictionary m_AllProps;

    /// <summary>
    /// Working lists that GetNextProp draws from and removes names from; m_RecentlyUsedProps holds
    /// the names removed since the last refill.
    /// </summary>
    private Dictionary<ePropCategory, Dictionary<ePropFrequency, List<string>>> m_PropsToUse = new Dictionary<ePropCategory, Dictionary<ePropFrequency, List<string>>>();
    private Dictionary<ePropCategory, Dictionary<ePropFrequency, List<string>>> m_RecentlyUsedProps = new Dictionary<ePropCategory, Dictionary<ePropFrequency, List<string>>>();


    /// <summary>
    /// Every name across all categories and tiers, in m_AllProps order; a name listed in several
    /// tiers appears more than once.
    /// </summary>
    private List<string> m_AllUsedPropNames = new List<string>();

    public PropCategoryPropFrequencyListStringDictionary AllProps
    {
        get { return m_AllProps; }
        set { m_AllProps = value; }
    }

    public Dictionary<ePropCategory, Dictionary<ePropFrequency, List<string>>> PropsToUse { get { return m_PropsToUse; } }

    public List<string> AllUsedPropNames { get { return m_AllUsedPropNames; } }

    public void Initialize()
    {
        foreach( ePropCategory propCategory in m_Frequencies.Keys )
        {
            foreach( ePropFrequency propFrequency in m_Frequencies[propCategory].Keys )
            {
                m_Frequencies[propCategory][propFrequency].Initailize();
            }
        }
        // The runtime collections live on the asset, so they are cleared first; otherwise a second
        // call would Add existing keys and throw.
        m_PropsToUse.Clear();
        m_AllUsedPropNames.Clear();
        m_RecentlyUsedProps.Clear();
        foreach( ePropCategory propCategory in m_AllProps.Keys )
        {
            m_PropsToUse.Add( propCategory, new Dictionary<ePropFrequency, List<string>>() );
            foreach( ePropFrequency propFrequency in m_AllProps[propCategory].Keys )
            {
                m_PropsToUse[propCategory].Add( propFrequency, new List<string>() );
                foreach( string propName in m_AllProps[propCategory][propFrequency] )
                {
                    m_PropsToUse[propCategory][propFrequency].Add( propName );
                    m_AllUsedPropNames.Add( propName );
                }
                // Each tier's working list starts in random order.
                RandomlySortList( m_PropsToUse[propCategory][propFrequency] );
            }
        }
    }

    /// <summary>
    /// Returns null, not an empty string, when the category has no frequencies, no tier is chosen,
    /// the chosen tier's list is empty, or every remaining name is in propExceptions; other tiers
    /// are never tried as a fallback.
    /// </summary>
    public string GetNextProp( ePropCategory propCategory, List<string> propExceptions = null )
    {
        string chosen = string.Empty;
        if( m_Frequencies.ContainsKey( propCategory ) == true )
        {
            Dictionary<string, FrequencyCalculator> frequencies = new Dictionary<string, FrequencyCalculator>();
            foreach( ePropFrequency frequencyEnum in m_Frequencies[propCategory].Keys )
            {
                frequencies.Add( frequencyEnum.ToString(), m_Frequencies[propCategory][frequencyEnum] );
            }
            chosen = FrequencyCalculator.ChooseNext( frequencies );
        }

        string prop = null;
        if( string.IsNullOrEmpty( chosen ) == false && m_PropsToUse.ContainsKey( propCategory ) )
        {
            // The dictionary keys were built from tier names with ToString, so chosen is parsed
            // back into the enum.
            ePropFrequency frequency = (ePropFrequency)Enum.Parse( typeof( ePropFrequency ), chosen );
            if( m_PropsToUse[propCategory].ContainsKey( frequency ) && m_PropsToUse[propCategory][frequency].Count > 0 )
            {
                // Scans from the front of the shuffled list and takes the first name not barred,
                // logging a warning for each barred one it skips.
                for( int i = 0; i < m_PropsToUse[propCategory][frequency].Count; i++ )
                {
                    if( propExceptions == null || propExceptions.Contains( m_PropsToUse[propCategory][frequency][i] ) == false )
                    {
                        prop = m_PropsToUse[propCategory][frequency][i];
                        m_PropsToUse[propCategory][frequency].RemoveAt( i );
                        break;
                    }
                    else
                    {
                        Debug.LogWarning( "Prop Exception caught for " + m_PropsToUse[propCategory][frequency][i] );
                    }
                }

                if( string.IsNullOrEmpty( prop ) == false )
                {
                    if( m_RecentlyUsedProps.ContainsKey( propCategory ) == false )
                    {
                        m_RecentlyUsedProps.Add( propCategory, new Dictionary<ePropFrequency, List<string>>() );
                    }
                    if( m_RecentlyUsedProps[propCategory].ContainsKey( frequency ) == false )
                    {
                        m_RecentlyUsedProps[propCategory].Add( frequency, new List<string>() );
                    }
                    m_RecentlyUsedProps[propCategory][frequency].Add( prop );

                    // Example: a tier of 8 names with the default 0.25 refills after the 7th pick,
                    // when 1/8 is below 0.25 (after 6 picks, 2/8 is not), putting the 7 used names
                    // back and reshuffling all 8.
                    if( (float)m_PropsToUse[propCategory][frequency].Count / (float)m_AllProps[propCategory][frequency].Count < m_ReshufflePercentage )
                    {
                        m_PropsToUse[propCategory][frequency].AddRange( m_RecentlyUsedProps[propCategory][frequency] );
                        m_RecentlyUsedProps[propCategory][frequency].Clear();
                        RandomlySortList( m_PropsToUse[propCategory][frequency] );
                    }
                }
            }
        }

        return prop;
    }

    /// <summary>
    /// Fisher–Yates shuffle in place; Random.Range with int arguments excludes its upper bound, so
    /// j lies between 0 and i.
    /// </summary>
    private void RandomlySortList( List<string> listToSort )
    {
        for( int i = listToSort.Count - 1; i > 0; i-- )
        {
            int j = UnityEngine.Random.Range( 0, i + 1 );
            string temp = listToSort[i];
            listToSort[i] = listToSort[j];
            listToSort[j] = temp;
        }
    }
}
