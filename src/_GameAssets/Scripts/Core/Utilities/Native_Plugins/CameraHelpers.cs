/*
 * Enumerates camera availability: none, front, back, both, or unspecified location.
 */
using UnityEngine;


public enum eCameraAvailability
{
	NONE,
	FRONT,
	BACK,
	BOTH,
	UNSPECIFIED_LOCATION
};
