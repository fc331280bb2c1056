using System.Collections.Generic;
using System.Text;

/// <summary>
/// An analytics event: a name and its parameters.
/// </summary>
public class TelemetryEvent
{
	#region Private members

	private readonly string m_Name;

	private readonly Dictionary<string, string> m_Parameters = new Dictionary<string, string>();

	#endregion

	#region Constructors

	public TelemetryEvent( string name ) : this( name, null, false )
	{
	}

	public TelemetryEvent( string name, IDictionary<string, string> parameters, bool isDebug )
	{
		m_Name = name ?? string.Empty;
		IsDebug = isDebug;

		if ( parameters != null )
		{
			foreach ( KeyValuePair<string, string> parameter in parameters )
			{
				m_Parameters[ parameter.Key ] = parameter.Value;
			}
		}
	}

	#endregion

	#region Public properties

	public string Name
	{
		get { return m_Name; }
	}

	public Dictionary<string, string> Parameters
	{
		get { return m_Parameters; }
	}

	/// <summary>
	/// Whether the event is a debug report rather than a user event.
	/// </summary>
	public bool IsDebug { get; private set; }

	#endregion

	#region Public methods

	/// <summary>
	/// Adds (or replaces) a parameter.
	/// </summary>
	public void AddParameter( string key, string value )
	{
		if ( !string.IsNullOrEmpty( key ) )
		{
			m_Parameters[ key ] = value;
		}
	}

	public override string ToString()
	{
		StringBuilder builder = new StringBuilder( m_Name );
		if ( m_Parameters.Count > 0 )
		{
			builder.Append( " {" );
			bool first = true;
			foreach ( KeyValuePair<string, string> parameter in m_Parameters )
			{
				builder.Append( first ? " " : ", " ).Append( parameter.Key ).Append( '=' ).Append( parameter.Value );
				first = false;
			}
			builder.Append( " }" );
		}
		return builder.ToString();
	}

	#endregion
}
