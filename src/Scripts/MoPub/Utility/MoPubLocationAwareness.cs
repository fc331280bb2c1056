/// <summary>
/// Three modes with values TRUNCATED 0, DISABLED 1, NORMAL 2.
/// </summary>
public enum MoPubLocationAwareness
{
	TRUNCATED = 0,
	DISABLED,
	NORMAL,
}
