/*
 * Holds one touch sample as plain fields: finger, position, motion, timing, taps and phase.
 */
using UnityEngine;

using UnityEngine.Serialization;

public struct TouchEvent
{
    public int fingerId;

    public Vector2 position;

    public Vector2 deltaPosition;

    public float deltaTime;

    public int tapCount;

    public TouchPhase phase;
}
