/// <summary>
/// Appliance tutorial context for the smoothie machine; the completion save key and machine name
/// are fixed literals.
/// </summary>
public class SmoothieFtuxContext : ApplianceFtuxContext
{
	public const string SAVE_KEY_SMOOTHIE_FTUX_COMPLETED = "SmoothieFtuxIsCompleted";

	private const string APPLIANCE_NAME = "SmoothieMachine";

	protected override string SaveKeyFTUXCompletion
	{
		get
		{
			return "SmoothieFtuxIsCompleted";
		}
	}

	public override string MachineName
	{
		get
		{
			return "SmoothieMachine";
		}
	}
}
