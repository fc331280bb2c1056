/// <summary>
/// The answer to a request made to the data server for the JSON document of a key.
/// Handed to the callback given to <see cref="DataServerClient.GetJSONFileForKey"/>.
/// </summary>
public class DataServerRequest
{
	#region Private Variables

	private string m_Key;
	private string m_Data;
	private string m_Error;

	#endregion // Private Variables


	#region Constructors

	public DataServerRequest(string key)
	{
		m_Key = key;
	}

	#endregion // Constructors


	#region Properties

	/// <summary>
	/// The key the document was asked for (e.g. "STRAWBERRY", "Configurations").
	/// </summary>
	public string Key
	{
		get { return m_Key; }
	}

	/// <summary>
	/// The JSON text received, or null when the request failed.
	/// </summary>
	public string Data
	{
		get { return m_Data; }
	}

	/// <summary>
	/// Why the request failed, or null when it succeeded.
	/// </summary>
	public string Error
	{
		get { return m_Error; }
	}

	public bool DidError
	{
		get { return m_Error != null; }
	}

	#endregion // Properties


	#region Public Functions

	public void Succeed(string data)
	{
		m_Data = data;
		m_Error = null;
	}

	public void Fail(string error)
	{
		m_Data = null;
		m_Error = string.IsNullOrEmpty(error) ? "Unknown error" : error;
	}

	#endregion // Public Functions
}
