using System.Collections.Generic;
using TelraTia.JsonUtilities;

/// <summary>
/// The items switched on remotely (data server document "ActiveItems": item id -> true/false). With no document
/// no item is switched on.
/// </summary>
public class ActiveItemManager : SingletonComponent<ActiveItemManager>
{
	#region Constants

	public const string MODULE_KEY = "ActiveItems";

	#endregion

	#region Private members

	private readonly List<string> m_ActiveItems = new List<string>();

	#endregion

	#region Public methods

	/// <summary>
	/// Reads the active items.
	/// </summary>
	public void Initialize()
	{
		m_ActiveItems.Clear();

		JSONFile file = DataServerClient.Instance.CachedJSONFileForKey( MODULE_KEY );
		if ( file == null || file.Values == null )
		{
			return;
		}

		foreach ( System.Collections.DictionaryEntry entry in file.Values )
		{
			if ( entry.Value is bool && (bool)entry.Value )
			{
				m_ActiveItems.Add( entry.Key.ToString() );
			}
		}
	}

	#endregion
}
