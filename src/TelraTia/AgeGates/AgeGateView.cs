/// <summary>
/// AgeGateView holds the keys and results used by the age gate view
/// </summary>
public static class AgeGateView
{
	public const string CLOSE_ACTION_KEY			= "CLOSE";			// AgeGate has closed
	public const string LOCATION_KEY				= "LOCATION";
	public const string PARAMETER_KEY				= "PARAMETER";
	public const string RESULT_KEY					= "RESULT";
	public const string SUCCESS_ACTION_KEY			= "SUCCESS";
	/// <summary>
	/// This value differs from CLOSE_ACTION_KEY's "CLOSE", so the two are separate keys.
	/// </summary>
	public const string VIEW_CLOSED_ACTION	=  "CLOSED_ACTION";

	/// <summary>
	/// when the user completes the age gate flow, the FlowOption will hold additional information about the results.
	/// SUCCESS   - user has entered a valid age
	/// FAILED    - user has failed to enter in a date
	/// CANCELLED - user hit close
	/// </summary>
	public enum eAgeGateResult
	{
		/// <summary>
		/// SUCCESS is explicitly 0, so FAILED = 1 and CANCELLED = 2.
		/// </summary>
		SUCCESS	= 0,
		FAILED,
		CANCELLED
	}
}
