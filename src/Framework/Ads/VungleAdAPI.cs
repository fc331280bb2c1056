/*
 * Two enums of options for video ad orientation and user gender.
 */
using UnityEngine;

public enum VungleAdOrientation
{
	AutoRotate,
	MatchVideo
}

public enum VungleGender
{
	/// <summary>
	/// The explicit -1 makes Male equal 0 and Female 1.
	/// </summary>
	None = -1,
	Male,
	Female
}
