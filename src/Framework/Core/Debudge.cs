using UnityEngine;

/// <summary>
/// Tagged log: every message is written to the Unity log as "[tag] message".
/// </summary>
public static class Debudge
{
	#region Public Methods

	public static void LogFormat(string tag, string format, params object[] args)
	{
		Debug.Log(Format(tag, SafeFormat(format, args)));
	}

	public static void LogWarning(string tag, string message)
	{
		Debug.LogWarning(Format(tag, message));
	}

	public static void LogWarningFormat(string tag, string format, params object[] args)
	{
		Debug.LogWarning(Format(tag, SafeFormat(format, args)));
	}

	public static void LogError(string tag, string message)
	{
		Debug.LogError(Format(tag, message));
	}

	public static void LogErrorFormat(string tag, string format, params object[] args)
	{
		Debug.LogError(Format(tag, SafeFormat(format, args)));
	}

	#endregion

	#region Private Methods

	private static string Format(string tag, string message)
	{
		return string.IsNullOrEmpty(tag) ? message : string.Format("[{0}] {1}", tag, message);
	}

	/// <summary>
	/// Formats the message; a format that does not match its arguments is logged as it is.
	/// </summary>
	private static string SafeFormat(string format, object[] args)
	{
		if (format == null || args == null || args.Length == 0)
		{
			return format;
		}
		try
		{
			return string.Format(format, args);
		}
		catch (System.FormatException)
		{
			return format;
		}
	}

	#endregion
}
