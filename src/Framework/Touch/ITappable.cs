/// <summary>
/// Interface for touch input.
/// </summary>
public interface ITappable
{
	/// <summary>
	/// Implementers report through the return value whether the tap was handled.
	/// </summary>
	bool OnTapped(TouchEvent evt);
}
