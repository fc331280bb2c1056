#region using statements

using UnityEngine;
using System;
using System.Collections.Generic;

#endregion

/// <summary>
/// A Food Item is a draggable item that needs to be dropped into a Food Factory.
/// 
/// It's made up of specific types of Slots (eFoodItemSlotType) and Colour Ramps (specific texture type Landano uses for colours).
/// Each slot can then have a Food Item attached to it to get a final different shape. 
/// 
/// We do this to reduce the amount of texture we need to create and not having to create a final different texture
/// for each and every variation than can exist at once.
/// </summary>
public class FoodItem : DraggableItem
{
	#region statics

	#region constants

	public const string PLACED_VISUAL_DEFAULT = "Asset_Default";
	/// <summary>
	/// {0} takes treatType.Value and {1} takes ownerType.Value. Visuals are matched by exact
	/// GameObject name.
	/// </summary>
	public const string PLACED_VISUAL_FORMAT01 = "Asset_{0}_{1}";	// Types are : treat type and owner type
	public const string PLACED_VISUAL_FORMAT02 = "Asset_{0}";		// Types are : treat type

	const string COLOR_RAMP_SHADER_NAME	= "Landano Studios/Color Ramp Alpha Multi";
	const string RAMP_TEXTURE_PROPERTY 	= "_RampTex";

	const string PARTICLE_SHADER						= "Landano Studios/Color Ramp Alpha Color Slider";
	const string PARTICLE_SHADER_COLOUR_RAMP_PROPERTY	= "_RampTex";					// We don't need a colour ramp, but one needs to be passed when using this shader. We'll just use the same.
	const string PARTICLE_SHADER_RATIO_PROPERTY			= "_Ratio";
    #endregion

    #endregion

    #region fields

    #region inspector fields (public 1st, aphabetical order)

	[TypeSafeEnum(typeof(eFoodItemId))]
	[Header("Food Item Info")]
    [SerializeField] protected string m_FoodItemId = eFoodItemId.NONE.ToString();

	[HideInInspector]
    [SerializeField] protected Texture m_ColourRamp;				// The type of colour ramp to be used for this item.

	// The colour is not really an int, but because we need to serialize it directly, we must use a safe type.
	[SerializeField][HideInInspector] protected int m_ColourRampIndex;	// The colour of that ramp to be used for this item.
	[SerializeField][HideInInspector] protected int m_ColourRampAmount	= 1;	// The amount of colour ramp available

    [SerializeField] protected bool m_RestockOnMove = true;				// Determine if this food item can instanly restart the dispenser it comes from.

	[SerializeField] protected List<sTreatSpecificSlot> m_ChildSlots = new List< sTreatSpecificSlot >();

	/// <summary>
	/// BuildChildSlotDictionary fills this from m_ChildSlots, and for a repeated treat type only
	/// the first entry is kept.
	/// </summary>
	protected Dictionary< eTreatType, List<FoodItemSlot> >	m_TreatSpecificChildSlots = new Dictionary<eTreatType, List<FoodItemSlot>>();

	/// <summary>
	/// These entries are compared with each slot's AcceptedType in BlockSlotsOfType on the owner.
	/// </summary>
	[TypeSafeEnum(typeof(eFoodItemType))]
	[Header("Slot Info")]
	[SerializeField] List< string > m_SiblingSlotTypesToBlockOnDrop = new List< string >();	// List of slots that should be latest when dropping an item.
	[TypeSafeEnum(typeof(eTreatType))]
	[SerializeField] string m_DefaultSlotType = eTreatType.REGULAR.ToString();

	[Header("Reminder Anchor")]
    [SerializeField] Transform m_ReminderAnchor = null; // Use this transform as the anchor for any speech bubbles associated with this item.
	
	[SerializeField] List<GameObject> m_AllPlacedVisuals = new List<GameObject>(); // This are all the possible prefabs we could instantiate

    #endregion

    #region non-inspector fields (protected 1st, then private, all alphabetical order)

    protected FoodItemSlot      m_ParentSlot = null;        // The slot this item is attached to.

	protected ParticleSystem[]	m_ParticleSystem = null;

	GameObject					m_DefaultVisual = null;

    #endregion

    #region enums, structs, protected/private classes

    /// <summary>
    /// A Struct to link child items of food items to their types.
    /// 
    /// Bits of food items can take different forms depending on the treact type they were started with.
    /// </summary>
    [System.Serializable]
    public struct sTreatSpecificSlot
    {
        [TypeSafeEnum(typeof(eTreatType))]
        [SerializeField] string m_TreatType;

        public List<FoodItemSlot> m_FoodItemSlots;

        public sTreatSpecificSlot(eTreatType treatType)
        {
            m_TreatType = treatType;
            m_FoodItemSlots = new List<FoodItemSlot>();
        }

        public eTreatType TreatType
        {
            get
            {
                return m_TreatType;
            }
        }
    }

    #endregion

    #endregion

    #region properties

    public eFoodItemId FoodItemId
	{
		get
		{
			return m_FoodItemId;
		}
	}

	public Texture ColourRamp
	{
		get
		{
			return m_ColourRamp;
		}
	}

	public int ColourRampIndex
	{
		get
		{
			return m_ColourRampIndex;
		}
	}

	public int ColourRampAmount {
		get {
			return m_ColourRampAmount;
		}
	}

    public FoodItemSlot ParentSlot
    {
        get
        {
            return m_ParentSlot;
        }
        set
        {
            m_ParentSlot = value;
        }
    }

    public bool RestockOnMove
    {
        get
        {
            return m_RestockOnMove;
        }
        set
        {
            m_RestockOnMove = value;
        }
    }

    public Transform ReminderAnchor
    {
        get
        {
            // Falls back to this item's own transform when no anchor is set.
            return m_ReminderAnchor == null ? transform : m_ReminderAnchor;
        }
    }

    protected eTreatType DefaultSlotType
	{
		get
		{
			return m_DefaultSlotType;
		}
	}

    #endregion

    #region methods

    #region virtual methods

    /// <summary>
    /// Initialize this instance ( fill the slot dictionary and find all the ParticuleSystem children)
    /// </summary>
    protected override void OnInitialize()
    {
        base.OnInitialize();

        // Initialize the child slot dictionary
        BuildChildSlotDictionary();

        Color colourRampColor = GenericFunctions.GetMultiColorRampColor( m_ColourRampIndex, m_ColourRampAmount );

        // Save a list of all particle systems as a local variable
        m_ParticleSystem = GetComponentsInChildren<ParticleSystem>( true );

        Renderer particleSystemRenderer = null;
        for( int i = 0; i < m_ParticleSystem.Length; i++ )
        {
            particleSystemRenderer = m_ParticleSystem[ i ].GetComponent<Renderer>();

			// @Hack to fix the colour of the particles
			ParticleSystem.MainModule main = m_ParticleSystem[i].main;
			ParticleSystem.MinMaxGradient curParticleStartColor = main.startColor;
			// Only green differs between the two ends, at 0.2 and 0.9. Red and blue come from the
			// ramp colour.
			curParticleStartColor.colorMin = new Color( colourRampColor.r, 0.2f, colourRampColor.b );
			curParticleStartColor.colorMax = new Color( colourRampColor.r, 0.9f, colourRampColor.b );
			main.startColor = curParticleStartColor;

			// Only renderers whose shared material uses PARTICLE_SHADER get the ramp. Reading
			// material gives each renderer its own material copy.
			if( particleSystemRenderer.sharedMaterial.shader.name == PARTICLE_SHADER )
			{
				particleSystemRenderer.material.SetTexture( PARTICLE_SHADER_COLOUR_RAMP_PROPERTY, m_ColourRamp );
				particleSystemRenderer.material.SetFloat( PARTICLE_SHADER_RATIO_PROPERTY, 1f );
            }
        }
    }

    /// <summary>
    /// Frees the parent slot if it still holds this item, then destroys itself.
    /// </summary>
    protected override void DestroyItem()
    {
        // Unslots only if the slot still holds this item, so a slot already given to another item
        // is not emptied.
        if (m_ParentSlot != null && m_ParentSlot.Item == this)
        {
            m_ParentSlot.UnslotItem();
        }

        base.DestroyItem();
    }

    #endregion

    /// <summary>
    /// Overwrite the food item ID (for editor tools only).
    /// </summary>
    /// <param name="newId">New identifier.</param>
    public void OverwriteFoodItemId( eFoodItemId newId )
    {
        m_FoodItemId = newId;
    }
    
    public virtual eFoodItemType GetFoodItemType()
    {
		// Ids missing from GET_TYPE report NONE.
		if( eFoodItemId.GET_TYPE.ContainsKey( this.FoodItemId ) )
		{
			return eFoodItemId.GET_TYPE[ this.FoodItemId ];
		}
		else
		{
			return eFoodItemType.NONE;
		}
    }

    /// <summary>
    /// Finds the closest slot (and its children) of a specific type from a root slot. 
    /// 
    /// Can return null if there is no slot present that accepts the item.
    /// </summary>
    /// <returns>The slot for the first type.</returns>
    /// <param name="treatType">Treat type.</param>
    /// <param name="type">Item type.</param>
    public FoodItemSlot GetSlotForType( eTreatType treatType, eFoodItemType type)
    {
        // Depth-first search in list order. Locked slots and everything under them are skipped, an
        // occupied slot is searched through its item with the same treat type, and the first match
        // wins. Returns null when nothing matches.
        FoodItemSlot emptySlot = null;
		List<FoodItemSlot> childSlots = GetChildSlotsOfType( treatType );
        for (int i = 0; i < childSlots.Count; i++)
        {
            // Once a slot is found, the next iteration stops the loop, so later slots are never
            // checked.
            if (emptySlot != null)
            {
                break;
            }
			else if( childSlots[i].Lock == true )
			{
				continue;
			}
			else if (childSlots[i].Item != null)
            {
                emptySlot = childSlots[i].Item.GetSlotForType( treatType, type );
            }
            else if (childSlots[i].AcceptedType == type)
            {
                emptySlot = childSlots[i];
            }
        }
        
		return emptySlot;
    }

	/// <summary>
	/// Blocks a number of child slots that are determined by the food item that is dropped.
	/// </summary>
	public void BlockSiblingSlots( eTreatType treatType )
	{
		// Does nothing unless this item sits in a slot with an owner. The locks go on the owner's
		// slots for that treat type.
		if( m_ParentSlot != null && m_ParentSlot.Owner != null )
		{
			m_ParentSlot.Owner.BlockSlotsOfType( treatType, m_SiblingSlotTypesToBlockOnDrop );
		}
	}

	#region new visual stuff

	/// <summary>
	/// We need to find the most appropriate visual "pipe" that matches our setup now
	/// </summary>
	/// <param name="treatType">Treat type.</param>
	/// <param name="ownerType">Owner type.</param>
	public void ChoosePlacedVisual( eTreatType treatType, eFoodItemType ownerType )
	{
		// With an empty list nothing changes, and m_PlacedVisual keeps its previous value.
		if( m_AllPlacedVisuals.Count > 0 ) // This should never happends. Should probably send a warning
		{
			// The default is chosen once and cached for later calls.
			if( m_DefaultVisual == null )
			{
				// By default we will pick the visual called "Default", else we will pick the first element of the list.
				m_DefaultVisual = m_AllPlacedVisuals.Find( x => x.name.CompareTo( PLACED_VISUAL_DEFAULT ) == 0);
				if( m_DefaultVisual == null )
				{
					m_DefaultVisual = m_AllPlacedVisuals[ 0 ];
				}
			}
			m_PlacedVisual = null;

			string searchedVisual = string.Format( PLACED_VISUAL_FORMAT01, treatType.Value, ownerType.Value );
			// This pass does not stop at a match. Every non-matching visual is turned off, and
			// with duplicate names the last match wins. The chosen one is not activated here.
			for(int i=0;i<m_AllPlacedVisuals.Count;i++)
			{
				if(m_AllPlacedVisuals[i].name.CompareTo( searchedVisual ) == 0 )
				{
					m_PlacedVisual = m_AllPlacedVisuals[i];
				}
				else
				{
					// We can set any other to be false. The one to use will be activated in DraggableItem.ShowPlacedVisual()
					if( m_AllPlacedVisuals[i].activeSelf == true )
					{
						m_AllPlacedVisuals[i].SetActive(false);
					}
				}
			}

			// We could not find one that would fit for this treat and factory combination, we will look for one that would fit with the treat specific color dependency.
			if( m_PlacedVisual == null )
			{
				// This fallback matches on treat type only and stops at the first match. That
				// visual was already turned off above, and ShowPlacedVisual activates it.
				searchedVisual = string.Format( PLACED_VISUAL_FORMAT02, treatType.Value );
				for(int i=0;i<m_AllPlacedVisuals.Count;i++)
				{
					if(m_AllPlacedVisuals[i].name.CompareTo( searchedVisual ) == 0 )
					{
						m_PlacedVisual = m_AllPlacedVisuals[i];
						break;
					}
				}
			}

			// We did not find a color adequate visual from the ones provided. Lets just assign the default ones.
			if( m_PlacedVisual == null ) 
			{
				// The last resort is the visual named PLACED_VISUAL_DEFAULT, or else the first in
				// the list.
				m_PlacedVisual = m_DefaultVisual;
			}
		}
	}

	#endregion

	/// <summary>
	/// Colors the ramp placed visual.
	/// </summary>
    /// <param name="colorRamp">Color ramp.</param>
    /// <param name="colorRampIndex">Color ramp index.</param>
	public void ColorRampPlacedVisual( Texture colorRamp, int colorRampIndex, int colorRampAmount )
	{
		// Does nothing without a placed visual or a ramp texture.
		if( m_PlacedVisual != null && colorRamp != null )
		{
			AlriLix[] placedVisuals = m_PlacedVisual.GetComponentsInChildren<AlriLix>();
			Shader gradientShader = Shader.Find( COLOR_RAMP_SHADER_NAME );
			for( int i=0;i<placedVisuals.Length;i++)
			{
				placedVisuals[i].color = GenericFunctions.GetMultiColorRampColor( colorRampIndex, colorRampAmount );
				// Reading material gives each renderer its own material instance, so the shader
				// and ramp change only this item's visuals.
				placedVisuals[i].MeshRenderer.material.shader = gradientShader;
				placedVisuals[i].MeshRenderer.material.SetTexture( RAMP_TEXTURE_PROPERTY, colorRamp );
			}
		}
	}
    
	/// <summary>
	/// Resizes this collider to the same size of another collider.
	/// 
	/// We use this to align the food item to its slot when dropped in.
	/// </summary>
	/// <param name="collider">Collider.</param>
	public void ResizedColliderTo( Collider2D collider )
	{
		if( m_Collider != null && collider != null )
		{
			// This is the world-space gap between the two transforms, with z dropped. Example:
			// other at (4,1) and this at (3,3) give (1,-2), which is added to the other collider's
			// offset or points.
			Vector2 offset = collider.transform.position - m_Collider.transform.position;
			if(m_Collider is BoxCollider2D && collider is BoxCollider2D)
			{
				BoxCollider2D boxCollider = m_Collider as BoxCollider2D;
				BoxCollider2D newCollider = collider as BoxCollider2D;

				boxCollider.size    = newCollider.size;
				boxCollider.offset  = newCollider.offset + offset;
			}
			else if(m_Collider is PolygonCollider2D && collider is PolygonCollider2D )
			{
				PolygonCollider2D polyCollider  = m_Collider as PolygonCollider2D;
				PolygonCollider2D newCollider   = collider as PolygonCollider2D;

				// points returns a copy, so the other collider is untouched and the shifted array
				// takes effect only when assigned here.
				Vector2[] points = newCollider.points;
				for( int i = 0; i < points.Length; i++ )
				{
					points[i] += offset;
				}
				polyCollider.points = points;
			}
			else
			{
				// Other shape pairs fall back to a bounds-based resize and still log the warning.
				ResizeColliderTo( collider.bounds, offset );
				Debug.LogWarning("FoodItem: Can't resize anything else than a BoxCollider2D or a PolygonCollider2D");
			}
		}
	}

    /// <summary>
    /// Gets all available slots currently on the food item and its children.
    /// </summary>
	public List<FoodItemSlot> GetAllAvailableSlots( eTreatType treatType )
    {
        // A slot counts as available when it is unlocked and empty. An occupied unlocked slot
        // contributes its item's available slots, and a locked slot hides its whole subtree.
        List<FoodItemSlot> ret = new List<FoodItemSlot>();

		List<FoodItemSlot> childSlots = GetChildSlotsOfType( treatType );
		for (int i = 0; i < childSlots.Count; i++ )
		{
			if( childSlots[i].Lock == false )
			{
				if (childSlots[i].Item == null)
				{
					ret.Add( childSlots[ i ] );
				}
				else
				{
					ret.AddRange(childSlots[i].Item.GetAllAvailableSlots( treatType ));
				}
			}
		}

        return ret;
    }

    /// <summary>
    /// Plays all the particle systems of the food item.
    /// </summary>
    public void PlayParticles()
    {
        for (int i = 0; i < m_ParticleSystem.Length; i++)
        {
            m_ParticleSystem[i].Play();
        }
    }
    
    /// <summary>
    /// Builds the child slot dictionary (organized by treatType)
    /// </summary>
    protected void BuildChildSlotDictionary()
    {
        // With no configured child slots, the dictionary is left as it is and GetChildSlotsOfType
        // returns empty lists.
        if (m_ChildSlots.Count > 0)
        {
			m_TreatSpecificChildSlots.Clear();

			foreach( sTreatSpecificSlot treatSpecificSlot in m_ChildSlots )
			{
				// The dictionary gets a copy of each list. Every listed slot gets this item as
				// Owner, even the slots of a repeated treat type that is not added.
				List<FoodItemSlot> castedList = new List<FoodItemSlot>( treatSpecificSlot.m_FoodItemSlots );
				foreach( FoodItemSlot slot in castedList )
				{
					slot.Owner = this;
				}

				if( m_TreatSpecificChildSlots.ContainsKey( treatSpecificSlot.TreatType ) == false )
				{
					m_TreatSpecificChildSlots.Add( treatSpecificSlot.TreatType, castedList );
				}
			}

			// Default type might be invalid after building the dictionary
			if( m_TreatSpecificChildSlots.ContainsKey( DefaultSlotType ) == false )
			{
				Debug.LogWarning("The default slot type does not exist the in list of slots. Modifying the default type.");
				// Falls back to the first configured entry's treat type, which is always a key by
				// now.
				m_DefaultSlotType = m_ChildSlots[0].TreatType;
			}
        }
    }

    /// <summary>
    /// From the dictionary, get the appropriate list of slots for that specific treatType
    /// </summary>
    /// <param name="treatType">Treat type.</param>
    protected List< FoodItemSlot > GetChildSlotsOfType( eTreatType treatType )
    {
        if (m_TreatSpecificChildSlots.Count == 0)
        {
            // A fresh list is returned on each call, so adding to it changes nothing on the item.
            return new List<FoodItemSlot>();
        }

        if (m_TreatSpecificChildSlots.ContainsKey( treatType ) == false)
        {
			// Relies on BuildChildSlotDictionary making the default type a key whenever the
			// dictionary has entries.
			return m_TreatSpecificChildSlots[DefaultSlotType];
        }

		return m_TreatSpecificChildSlots[treatType];
    }

    /// <summary>
    /// Blocks a slot from accepting new items depending on the treat type (and therefore the food item type)
    /// </summary>
    /// <param name="treatType"></param>
	protected void BlockSlotsOfType( eTreatType treatType, List<string> slotsToBlock )
	{
		List< FoodItemSlot > childSlots = GetChildSlotsOfType( treatType );
		for( int i = 0; i < childSlots.Count; i++ )
		{
			// This method only sets locks and never clears one.
			if( slotsToBlock.Contains( childSlots[i].AcceptedType ) )
			{
				childSlots[i].Lock = true;
			}
		}
	}

	#region food_item_inspector_usage
    /// <summary>
    /// DO NOT USE OUTSIDE OF EDITOR CONTEXT
    /// 
    /// Sets up the food item data from an editor tool.
    /// </summary>
    /// <param name="foodItemId"></param>
    /// <param name="colorRamp"></param>
    /// <param name="colorRampIndex"></param>
    /// <param name="colorRampAmount"></param>
    /// <param name="defaultType"></param>
    /// <param name="childSlots"></param>
    /// <param name="allPlacedVisuals"></param>
    public void EditorSetupOfFoodItem( eFoodItemId          foodItemId,
                                       Texture              colorRamp,
                                       int                  colorRampIndex,
                                       int                  colorRampAmount,
                                       eTreatType           defaultType,
                                       List<sTreatSpecificSlot> childSlots,
									   List<GameObject>		allPlacedVisuals )
    {
        m_FoodItemId		= foodItemId;
        m_ColourRamp		= colorRamp;
        m_ColourRampIndex	= colorRampIndex;
		m_ColourRampAmount	= colorRampAmount;
		m_DefaultSlotType	= defaultType;
		
        // Only the serialized lists change here. The slot dictionary is rebuilt from them in
        // OnInitialize.
        m_ChildSlots.Clear();
        m_ChildSlots.AddRange( childSlots );

		m_AllPlacedVisuals.Clear();
		m_AllPlacedVisuals.AddRange( allPlacedVisuals );
    }
	#endregion
    #endregion
}
