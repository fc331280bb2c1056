using UnityEngine;


/// <summary>
/// Which corner of the screen will this popup button appear
/// </summary>
public enum eCustomPopupAlignment
{
	/// <summary>
	/// As the first member (0), this is the default for any unassigned alignment field.
	/// </summary>
	BOTTOM_LEFT,
	BOTTOM_CENTER,
	BOTTOM_RIGHT
}
