/// <summary>
/// Appliance tutorial context for the snow cone machine; the completion save key and machine name
/// are fixed literals.
/// </summary>
public class SnowConeFtuxContext : ApplianceFtuxContext
{
	public const string SAVE_KEY_SNOW_CONE_FTUX_COMPLETED = "SnowFtuxIsCompleted";

	private const string APPLIANCE_NAME = "SnowConeMachine";

	protected override string SaveKeyFTUXCompletion
	{
		get
		{
			return "SnowFtuxIsCompleted";
		}
	}

	public override string MachineName
	{
		get
		{
			return "SnowConeMachine";
		}
	}
}
