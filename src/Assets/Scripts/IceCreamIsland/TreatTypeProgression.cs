/*
 * A truck item tied to one treat type. It adds a saved "revealed" flag per treat type and a lookup
 * for the dispenser the treat uses. The flag is kept in SaveManager under a key built from the
 * treat type, and ResetProgression clears it for every treat type. Unlocking also restarts each
 * drop zone found under the object.
 */
using TelraTia.Extensions;
using System;
using System.Collections.Generic;
using UnityEngine;

public class TreatTypeProgression : TruckItemProgression
{
    #region Variables

    private const string SAVE_KEY_REVEALED_TREAT = "{0}TreatComponentsRevealed";
    [SerializeField, TypeSafeEnum( typeof( eTreatType ) )] protected string m_TreatType;
    [SerializeField, TypeSafeEnum( typeof( eTreatType ) )] protected string m_DispenserType;
    [SerializeField] protected Dispenser m_TreatDispenser;
    [SerializeField] protected bool m_ForceReveal;  // Toppings may be in MM but it isn't unlocked yet.

    private string m_TreatTypeName = String.Empty;

    #endregion // Variables


    #region Properties

    public override string ItemId
    {
        get { return m_TreatType; }
    }

    public string TreatTypeName
    {
        get { 
            // Converted once and cached; an empty result is worked out again on the next read.
            if( String.IsNullOrEmpty( m_TreatTypeName ) )
            {
                m_TreatTypeName = m_TreatType.EnumToAssetName();
            }
            return m_TreatTypeName;
        }
    }

    public eTreatType TreatType
    {
        get { return ( eTreatType )m_TreatType; }
    }

    public virtual Dispenser ContainerDispenser 
    {
        get
        {
            // Fills m_TreatDispenser from another progression first if it is unassigned.
            FindDispenser();
            return m_TreatDispenser;
        }
    }

    public bool IsTreatTypeRevealed
    {
        // Items without m_ForceReveal always count as revealed. With it, the saved flag decides,
        // and it reads false until it is saved.
        get { return !m_ForceReveal || SaveManager.Instance.Load( RevealSaveKey, false );}
        set { SaveManager.Instance.Save( RevealSaveKey, value ); }
    }
    
    protected string RevealSaveKey
    {
        // E.g. a treat type "X" gives the key "XTreatComponentsRevealed".
        get { return String.Format( SAVE_KEY_REVEALED_TREAT, m_TreatType ); }
    }

    #endregion // Properties


	#region Public Functions

    public static void ResetProgression()
    {
        // Unlocking Treat types
        foreach( eTreatType treat in eTreatType.NONE.Values )
        {
            // Uses the same key format as RevealSaveKey, so each flag IsTreatTypeRevealed reads is
            // removed.
            SaveManager.Instance.Remove( String.Format( SAVE_KEY_REVEALED_TREAT, treat.Value ) );
        }
    }

    public override void UnlockItem()
    {
        // The base call runs first so the visuals it reactivates are active when the drop zones
        // are searched.
        base.UnlockItem();

        DropZone[] dropZones = gameObject.GetComponentsInChildren<DropZone>();
        for( int i = 0; i < dropZones.Length; i++ )
        {
            dropZones[i].SetUpStart();
        }
    }

    #endregion // Public Functions


	#region Private Functions

    void FindDispenser()
    {
        // Runs only when none is assigned. It takes the dispenser of the first progression in the
        // scene whose treat type equals m_DispenserType and which has one. If none matches, the
        // field stays null and the search runs again on later reads.
        if( m_TreatDispenser == null )
        {
            TreatTypeProgression[] progressions = FindObjectsOfType<TreatTypeProgression>();
            for( int i = 0; i < progressions.Length; i++ )
            {
                if( ( string )progressions[i].TreatType == m_DispenserType && progressions[i].m_TreatDispenser != null )
                {
                    m_TreatDispenser = progressions[i].m_TreatDispenser;
                    break;
                }
            }
        }
    }

    #endregion // Private Functions
}
