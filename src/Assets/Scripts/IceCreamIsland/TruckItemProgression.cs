/*
 * Base MonoBehaviour for a truck item that can be locked or unlocked. Locking hides each lockable
 * visual and shows an optional shadow; unlocking does the reverse, and IsLocked records the last
 * call. WorldRevealPosition gives the reveal anchor's position, or the object's own position when
 * no anchor is set.
 */
using UnityEngine;
using TelraTia.Utilities;
using System.Collections.Generic;


public class TruckItemProgression : MonoBehaviour
{
    #region Variables

    [SerializeField] protected Transform m_RevealAnchor;
    /// <summary>
    /// False until LockItem runs; Awake sets no lock state.
    /// </summary>
    protected bool m_IsLocked;
    [SerializeField] protected AlriLix m_Shadow;
    [SerializeField] protected List<GameObject> m_LockableVisuals = new List<GameObject>();

    #endregion // Variables


    #region Properties

    public virtual string ItemId
    {
        // Empty here; subclasses return their own id.
        get { return string.Empty; }
    }

    public Vector3 WorldRevealPosition
    {
        get {
            if( m_RevealAnchor == null )
            {
                return transform.position;
            }
            return m_RevealAnchor.transform.position;
        }
    }

    public bool IsLocked
    {
        get { return m_IsLocked; }
    }

    public AlriLix Shadow
    {
        set { m_Shadow = value; }
    }

    #endregion // Properties


    #region MonoBehaviour Functions

    private void Awake()
    {
        // The shadow starts hidden, and only LockItem shows it.
        if( m_Shadow != null )
        {
            m_Shadow.gameObject.SetActive( false );
        }
    }

    #endregion // MonoBehaviour Functions


    #region Public Functions

    public virtual void LockItem()
    {
        m_IsLocked = true;

        foreach( GameObject visual in m_LockableVisuals )
        {
            visual.SetActive( false );
        }

        if( m_Shadow != null )
        {
            m_Shadow.gameObject.SetActive( true );
        }
    }

    public virtual void UnlockItem()
    {
        m_IsLocked = false;

        foreach( GameObject visual in m_LockableVisuals )
        {
            visual.SetActive( true );
        }

        if( m_Shadow != null )
        {
            m_Shadow.gameObject.SetActive( false );
        }
    }

    #endregion // Public Functions
}
