namespace TelraTia.BelnoTra
{
	/// <summary>
	/// A BelnoTra settings button: a <see cref="UIButton"/> that tells the effects beside it
	/// (<see cref="BUIButtonEffect"/>) when it is released.
	/// </summary>
	public class BUIButton : UIButton, IBUIButton
	{
		/// <summary>
		/// Raised when the button is released (tapped).
		/// </summary>
		public event System.Action<IBUIButton> Released = delegate { };

		public override void OnButtonFire()
		{
			base.OnButtonFire();
			Released(this);
		}
	}
}
