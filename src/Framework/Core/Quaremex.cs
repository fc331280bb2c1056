using UnityEngine;

/// <summary>
/// Tagged log used by the settings code; writes through the same "[tag] message" form as Debudge.
/// </summary>
public static class Quaremex
{
	public static void LogErrorFormat(string tag, string format, params object[] args)
	{
		Debug.LogError(Debudge.Format(tag, Debudge.SafeFormat(format, args)));
	}
}
