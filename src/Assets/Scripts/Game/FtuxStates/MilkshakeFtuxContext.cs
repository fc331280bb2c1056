/// <summary>
/// Appliance tutorial context for the milkshake machine; the completion save key and machine name
/// are fixed literals.
/// </summary>
public class MilkshakeFtuxContext : ApplianceFtuxContext
{
	public const string SAVE_KEY_MILKSHAKE_FTUX_COMPLETED = "MilkshakeFtuxIsCompleted";

	private const string APPLIANCE_NAME = "MilkShakeMachine";

	protected override string SaveKeyFTUXCompletion
	{
		get
		{
			return "MilkshakeFtuxIsCompleted";
		}
	}

	public override string MachineName
	{
		get
		{
			return "MilkShakeMachine";
		}
	}
}
