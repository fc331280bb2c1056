/// <summary>
/// Appliance tutorial context for the frozen yogurt machine; the completion save key and machine
/// name are fixed literals.
/// </summary>
public class FrozenYogurtFtuxContext : ApplianceFtuxContext
{
	public const string SAVE_KEY_FROZEN_YOGURT_FTUX_COMPLETED = "FrozenYogurtFtuxIsCompleted";

	private const string APPLIANCE_NAME = "FrozenYogurtMachine";

	protected override string SaveKeyFTUXCompletion
	{
		get
		{
			return "FrozenYogurtFtuxIsCompleted";
		}
	}

	public override string MachineName
	{
		get
		{
			return "FrozenYogurtMachine";
		}
	}
}
