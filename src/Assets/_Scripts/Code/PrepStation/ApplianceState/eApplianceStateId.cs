/// <summary>
/// Type-safe enum of appliance state ids: adding ingredients, waiting for input, dispensing and
/// adding a container. It converts implicitly to and from string through the TypeSafeEnum base.
/// </summary>
public class eApplianceStateId : TypeSafeEnum
{
    public static readonly eApplianceStateId ADDINGREDIENTS_STATE = new eApplianceStateId();
    public static readonly eApplianceStateId WAITFORINPUT_STATE = new eApplianceStateId();
    public static readonly eApplianceStateId DISPENSING_STATE = new eApplianceStateId();
    public static readonly eApplianceStateId ADDCONTAINER_STATE = new eApplianceStateId();

    public static implicit operator eApplianceStateId(string value)
    {
        return TypeSafeEnum.CastedImplicitOperator<eApplianceStateId>(value);
    }

    public static implicit operator string(eApplianceStateId typeSafeEnum)
    {
        return typeSafeEnum.Value;
    }
}
