/*
 * Prop group bound to an inspector-set garage index. ActivateProps shows or hides its whole
 * GameObject.
 */
using UnityEngine;

public class GarageProgressionPropGroup : ProgressionPropGroup
{
    [SerializeField]
    protected int m_GarageIndex;

    public int GarageIndex
    {
        get {return m_GarageIndex;}
    }
    public void ActivateProps(bool active)
    {
        gameObject.SetActive(active);   
    }
}
