/// <summary>
/// Implement this on all objects that are intended to process input from the Player
/// This is what an Item, Clickable, etc should implement. It is based off of the 
/// ITouchHandler, and will be converted to a interface that conforms to that design 
/// pattern.
/// </summary>
public interface ITouchable
{
	/// <summary>
	/// Begin returns a result while moved and ended do not, mirroring ITouchHandler.
	/// </summary>
	bool OnTouchBegan(TouchEvent evt);
	void OnTouchMoved(TouchEvent evt);
	void OnTouchEnded(TouchEvent evt);
}
