/// <summary>
/// For any item which responds to button touches
/// </summary>
public interface IButton
{
	/// <summary>
	/// This is the only callback that returns a value; the others report outcomes without one.
	/// </summary>
	bool OnButtonDown();
	void OnButtonUp();
	void OnButtonFire();
	void OnButtonCancel();
}
