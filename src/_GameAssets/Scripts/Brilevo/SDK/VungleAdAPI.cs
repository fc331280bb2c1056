using UnityEngine;
using VungleJSON;

public enum VungleAdOrientation
{
	AutoRotate,
	MatchVideo
}

public enum VungleGender
{
	None = -1,
	Male,
	Female
}
