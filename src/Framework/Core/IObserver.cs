/// <summary>
/// Observer pattern
/// </summary>
public interface IObserver
{
	/// <summary>
	/// The notifying subject is passed in, so one observer registered on several subjects can tell
	/// them apart.
	/// </summary>
	void OnNotify(ISubject aSubject, object aArgs);
}
