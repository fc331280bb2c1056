/// <summary>
/// Four named creativity lab state identifiers. A string converts implicitly through the base
/// lookup ImplicitOperator, and the result is null when the found value is not an
/// eCreativityLabStateId.
/// </summary>
public class eCreativityLabStateId : TypeSafeEnum
{
	public readonly static eCreativityLabStateId APPLIANCE_STATE			= new eCreativityLabStateId();
	public readonly static eCreativityLabStateId ICE_CREAM_STATE			= new eCreativityLabStateId();
	public readonly static eCreativityLabStateId TOPPINGS_STATE				= new eCreativityLabStateId();
	public readonly static eCreativityLabStateId SAUCES_STATE				= new eCreativityLabStateId();
    
	public static implicit operator eCreativityLabStateId( string value )
	{
		return ImplicitOperator( value ) as eCreativityLabStateId;
	}
}
