/// <summary>
/// Appliance tutorial context for the banana split machine; the completion save key and machine
/// name are fixed literals.
/// </summary>
public class BananaSplitFtuxContext : ApplianceFtuxContext
{
	public const string SAVE_KEY_BANANA_SPLIT_FTUX_COMPLETED = "BananaSplitFtuxIsCompleted";

	private const string APPLIANCE_NAME = "BananaSplitMachine";

	protected override string SaveKeyFTUXCompletion
	{
		get
		{
			return "BananaSplitFtuxIsCompleted";
		}
	}

	public override string MachineName
	{
		get
		{
			return "BananaSplitMachine";
		}
	}
}
