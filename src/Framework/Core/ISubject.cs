/// <summary>
/// Subject is part of the Observer pattern.
/// </summary>
public interface ISubject
{
	void RegisterObserver(IObserver aObserver);
	void UnregisterObserver(IObserver aObserver);
	/// <summary>
	/// With no argument, observers receive null args and must handle that.
	/// </summary>
	void NotifyObservers(object args = null);
}
