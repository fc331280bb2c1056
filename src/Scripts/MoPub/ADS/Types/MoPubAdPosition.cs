/// <summary>
/// Seven screen anchor positions: three top, centered, three bottom.
/// </summary>
public enum MoPubAdPosition
{
	TopLeft,
	TopCenter,
	TopRight,
	Centered,
	BottomLeft,
	BottomCenter,
	BottomRight
}
