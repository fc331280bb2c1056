namespace TelraTia.Core.Compatibility
{
	/// <summary>
	/// Application details under one name on every engine version.
	/// </summary>
	public static class Application
	{
		/// <summary>
		/// The application's bundle identifier.
		/// </summary>
		public static string identifier
		{
			get { return UnityEngine.Application.identifier; }
		}
	}
}
