/*
 * Keeps one of two trucks per character visible on the sub map and remembers the choice through
 * the save manager. Initialize stores the character and a swap callback, then reads the last
 * played type, falling back to BASE, and selects it. Selecting a different type swaps trucks,
 * carrying the old truck's position and stop orientation over to the other one. Selecting the
 * current type only refreshes which truck is shown.
 */
using UnityEngine;

public class TruckManager : MonoBehaviour
{

    #region Data Members

    [SerializeField]
    [Header("Trucks")]
    private TruckTypeTruckPairDictionary m_Trucks = default(TruckTypeTruckPairDictionary);
    
    private SubMapTruck.eTruckType m_SelectedType = default(SubMapTruck.eTruckType);

    private eCharacterId m_CharacterId = default(eCharacterId);
    
    private System.Action m_OnTrucksSwapped = default(System.Action);

    #endregion

    #region Properties

    public SubMapTruck Truck
    {
        // Returns null when the dictionary is missing or has no entry for the selected type.
        get { return (m_Trucks != null && m_Trucks.ContainsKey(m_SelectedType)) ? m_Trucks[m_SelectedType] : null; }
    }

    public TruckTypeTruckPairDictionary Trucks
    {
        get { return m_Trucks ; }
    }

    public SubMapTruck.eTruckType SelectedType
    {
        get { return m_SelectedType; }
    }

    /// <summary>
    /// One-shot callback: SelectTruck invokes it once and then clears it.
    /// </summary>
    public System.Action OnTruckSelected
    {
        get;
        set;
    }

    #endregion

    #region Public Methods

    public void Initialize(eCharacterId characterId, System.Action onSwapped)
    {
        m_CharacterId = characterId;
        m_OnTrucksSwapped = onSwapped;
        InitializeTrucks();
    }

    public void SelectTruck(SubMapTruck.eTruckType newSelectedType)
    {
        // A differing type is reached through SwapTrucks, which moves to the opposite of the
        // current type and also saves it and fires the swap callback.
        if(m_SelectedType != newSelectedType)
        {
            SwapTrucks();
        }
        else
        {
            // Same type: shows the selected truck and hides the other, which is how
            // InitializeTrucks sets the starting visuals.
            Truck.EnableVisuals(true);
            m_Trucks[GetOppositeType()].EnableVisuals(false);
        }

        SaveManager.Instance.SetLastPlayedTruck(m_CharacterId, newSelectedType);

        if(OnTruckSelected != null)
        {
            OnTruckSelected();
            OnTruckSelected = null;
        }
    }

    public void SwapTrucks()
    {
        Vector3 position = Truck.transform.position;
        SubMapTruck.eDirection direction = Truck.StopOrientation;

        // Position and orientation are read before the type flips, because Truck resolves through
        // m_SelectedType.
        Truck.EnableVisuals(false);
        m_SelectedType = GetOppositeType();
        Truck.EnableVisuals(true);
        
        Truck.SnapToPosition(position);
        Truck.SetOrientation(direction);
        
        SaveManager.Instance.SetLastPlayedTruck(m_CharacterId, m_SelectedType);

        if(m_OnTrucksSwapped != null)
        {
            m_OnTrucksSwapped();
        }
    }

    public void Reset()
    {
        SaveManager.Instance.ResetLastPlayedTruck(m_CharacterId);
        InitializeTrucks();
    }

    #endregion

    #region Private Methods

    private void InitializeTrucks()
    {
        var lastPlayedType = SaveManager.Instance.GetLastPlayedTruck(m_CharacterId);
        // A null saved value falls back to BASE. Since m_SelectedType is set first, SelectTruck
        // takes its same-type branch and does not swap.
        m_SelectedType = lastPlayedType ?? SubMapTruck.eTruckType.BASE;
        SelectTruck(m_SelectedType);
    }

    private SubMapTruck.eTruckType GetOppositeType()
    {
        return m_SelectedType == SubMapTruck.eTruckType.BASE ? SubMapTruck.eTruckType.EVOLVED : SubMapTruck.eTruckType.BASE;
    }

    #endregion

}
