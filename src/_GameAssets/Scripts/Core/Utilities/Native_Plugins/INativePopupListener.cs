/// <summary>
/// Native android expansion file popup listener.
/// </summary>
public interface INativePopupListener
{
	/// <summary>
	/// called when the user has cancelled the popup.
	/// </summary>
	/// <param name="buttonIndex">Android's requested index for the button. Shouldn't be an issue on iOS, but we default to -1</param>
	void OnNativePopupCancel(string buttonIndex);

	/// <summary>
	/// The the user has pressed a button an not the cancel button. 
	/// iOS does not specify a web index, but passing in the string value is fine.
	/// </summary>
	/// <param name="buttonIndex">Requested button by the device to leverage.</param>
	void OnNativePopupOtherButton(string buttonIndex);
}
