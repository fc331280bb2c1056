namespace TelraTia.Settings.Configurations
{
	/// <summary>
	/// A settings piece (button effect, section ...) that takes its values from the <see cref="SettingsConfiguration"/>.
	/// </summary>
	public interface ISettingsConfigurable
	{
		SettingsConfiguration Configuration { set; }
	}
}
