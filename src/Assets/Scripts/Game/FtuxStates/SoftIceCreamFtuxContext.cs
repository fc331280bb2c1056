/// <summary>
/// Appliance tutorial context for the soft serve machine; the completion save key and machine name
/// are fixed literals.
/// </summary>
public class SoftIceCreamFtuxContext : ApplianceFtuxContext
{
	public const string SAVE_KEY_SOFT_ICECREAM_FTUX_COMPLETED = "SoftIceCreamFtuxIsCompleted";

	private const string APPLIANCE_NAME = "SoftServeMachine";

	protected override string SaveKeyFTUXCompletion
	{
		get
		{
			return "SoftIceCreamFtuxIsCompleted";
		}
	}

	public override string MachineName
	{
		get
		{
			return "SoftServeMachine";
		}
	}
}
