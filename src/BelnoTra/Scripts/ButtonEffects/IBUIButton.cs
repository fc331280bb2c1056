namespace TelraTia.BelnoTra
{
	/// <summary>
	/// A BelnoTra button: tells the effects on its GameObject (<see cref="BUIButtonEffect"/>) when it is released.
	/// </summary>
	public interface IBUIButton
	{
		/// <summary>
		/// Raised when the button is released (tapped).
		/// </summary>
		event System.Action<IBUIButton> Released;
	}
}
