/*
 * Animates one float over time. A Start method records a start value, a target or apex, and a
 * duration, which is given directly or derived from a speed. Each later call to the parameterless
 * GetValue advances an internal clock by Time.deltaTime and returns the eased value. Most ease
 * types run from start to target, while plateau and jump types rise toward an apex and come back
 * to the start. Linear and QuadIn also have inverses, which let the Modify methods retarget a
 * running interpolation without a jump in value.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class InterpolateValue
{
    public enum EaseType
    {
        Linear,
        QuadIn,
        QuadOut,
        QuadInOut,
        CubeIn,
        CubeOut,
        CubeInOut,
        CircIn,
        CircOut,
        CircInOut,
        ExpoIn,
        ExpoOut,
        ExpoInOut,
        JumpSteepAscent,
        JumpSteepDescent,
        QuadPlateau,
        CubePlateau,
        ExpoPlateau
    }

    private const float DEFAULT_JUMP_FACTOR_A = 1.7265f;

    private const float DEFAULT_JUMP_FACTOR_B = (float)Math.PI;

    private const float JUMP_CONVERSION_FACTOR = 0.54956204f;

    private const float DEFAULT_APEX_TIME = 0.672f;

    /// <summary>
    /// DEFAULT_EASE_TYPES holds the 13 types that run from start to target.
    /// </summary>
    public static readonly EaseType[] DEFAULT_EASE_TYPES = new EaseType[13]
    {
        EaseType.Linear,
        EaseType.QuadIn,
        EaseType.QuadOut,
        EaseType.QuadInOut,
        EaseType.CubeIn,
        EaseType.CubeOut,
        EaseType.CubeInOut,
        EaseType.CircIn,
        EaseType.CircOut,
        EaseType.CircInOut,
        EaseType.ExpoIn,
        EaseType.ExpoOut,
        EaseType.ExpoInOut
    };

    public static readonly EaseType[] PLATEAU_EASE_TYPES = new EaseType[3]
    {
        EaseType.QuadPlateau,
        EaseType.CubePlateau,
        EaseType.ExpoPlateau
    };

    public static readonly EaseType[] JUMP_EASE_TYPES = new EaseType[2]
    {
        EaseType.JumpSteepAscent,
        EaseType.JumpSteepDescent
    };

    /// <summary>
    /// For every type listed here the stored target equals the start and m_ValueModifier holds the
    /// apex. Membership routes Start calls to the plateau methods and makes GetDefaultValue return
    /// the start value.
    /// </summary>
    private static readonly List<EaseType> ALL_PLATEAU_EASE_TYPES = new List<EaseType>
    {
        EaseType.QuadPlateau,
        EaseType.CubePlateau,
        EaseType.ExpoPlateau,
        EaseType.JumpSteepAscent,
        EaseType.JumpSteepDescent
    };

    /// <summary>
    /// Each curve is called as (ratio, modifier, startValue). The two jump types are absent, so
    /// instance GetValue handles them in its switch and static GetValue returns startValue for
    /// them.
    /// </summary>
    private static readonly Dictionary<EaseType, Func<float, float, float, float>> SPEED_INTERPOLATION_FUNCTIONS = new Dictionary<EaseType, Func<float, float, float, float>>
    {
        { EaseType.Linear, Linear },
        { EaseType.QuadIn, QuadIn },
        { EaseType.QuadOut, QuadOut },
        { EaseType.QuadInOut, QuadInOut },
        { EaseType.CubeIn, CubeIn },
        { EaseType.CubeOut, CubeOut },
        { EaseType.CubeInOut, CubeInOut },
        { EaseType.CircIn, CircIn },
        { EaseType.CircOut, CircOut },
        { EaseType.CircInOut, CircInOut },
        { EaseType.ExpoIn, ExpoIn },
        { EaseType.ExpoOut, ExpoOut },
        { EaseType.ExpoInOut, ExpoInOut },
        { EaseType.QuadPlateau, QuadPlateau },
        { EaseType.CubePlateau, CubePlateau },
        { EaseType.ExpoPlateau, ExpoPlateau }
    };

    /// <summary>
    /// Only Linear and QuadIn map a value back to a ratio. For every other type the Modify methods
    /// return at once and SetCurrentInterpolationValue leaves the clock alone.
    /// </summary>
    private static readonly Dictionary<EaseType, Func<float, float, float, float>> INVERSE_INTERPOLATION_FUNCTIONS = new Dictionary<EaseType, Func<float, float, float, float>>
    {
        { EaseType.Linear, InverseLinear },
        { EaseType.QuadIn, InverseQuadIn }
    };

    /// <summary>
    /// A Start call that passes no ease type leaves this unchanged, so until one is given it stays
    /// Linear, the enum default.
    /// </summary>
    private EaseType m_EaseType;

    private float m_InterpolationDuration;

    private float m_StartValue;

    private float m_TargetValue;

    /// <summary>
    /// Seconds elapsed in the current run, or -1 when idle; IsInterpolating tests exactly this
    /// sentinel.
    /// </summary>
    private float m_CurrentEaseTime = -1f;

    /// <summary>
    /// For start-to-target types this is target minus start; for plateau and jump types it is the
    /// apex value itself.
    /// </summary>
    private float m_ValueModifier = 1f;

    private static float m_ExpoBase;

    public float StartValue
    {
        get
        {
            return m_StartValue;
        }
    }

    public float TargetValue
    {
        get
        {
            return m_TargetValue;
        }
    }

    public bool IsInterpolating
    {
        get
        {
            return m_CurrentEaseTime != -1f;
        }
    }

    public float CurrentRatio
    {
        get
        {
            // While idle, the -1 sentinel divides to a negative number, which clamps to 0.
            return Mathf.Clamp01(m_CurrentEaseTime / m_InterpolationDuration);
        }
    }

    private static float ExpoBase
    {
        get
        {
            // Computed on first use as 2^10 = 1024 and cached in the static field.
            if (m_ExpoBase == 0f)
            {
                m_ExpoBase = Mathf.Pow(2f, 10f);
            }
            return m_ExpoBase;
        }
    }

    /// <summary>
    /// Plateau and jump types are forwarded to StartPlateauDurationInterpolation. A duration of
    /// zero or less leaves the instance idle, so GetValue returns the target at once.
    /// </summary>
    public void StartDurationInterpolation(float startValue, float targetValue, float duration, EaseType? easeType = null)
    {
        if (easeType.HasValue)
        {
            if (ALL_PLATEAU_EASE_TYPES.Contains(easeType.Value))
            {
                StartPlateauDurationInterpolation(startValue, targetValue, duration, easeType.Value);
                return;
            }
            m_EaseType = easeType.Value;
        }
        m_StartValue = startValue;
        m_TargetValue = targetValue;
        m_InterpolationDuration = duration;
        m_ValueModifier = m_TargetValue - m_StartValue;
        m_CurrentEaseTime = ((m_InterpolationDuration <= 0f) ? (-1f) : 0f);
    }

    public void StartSpeedInterpolation(float startValue, float targetValue, float speed, EaseType? easeType = null)
    {
        if (easeType.HasValue)
        {
            if (ALL_PLATEAU_EASE_TYPES.Contains(easeType.Value))
            {
                StartPlateauSpeedInterpolation(startValue, targetValue, speed, easeType.Value);
                return;
            }
            m_EaseType = easeType.Value;
        }
        m_StartValue = startValue;
        m_TargetValue = targetValue;
        m_ValueModifier = m_TargetValue - m_StartValue;
        // Duration is distance over speed, so 0 to 10 at speed 5 gives 2 seconds. A speed of 0
        // gives duration 0, so no run starts.
        m_InterpolationDuration = ((speed != 0f) ? (Mathf.Abs(m_ValueModifier) / speed) : 0f);
        m_CurrentEaseTime = ((m_InterpolationDuration <= 0f) ? (-1f) : 0f);
    }

    /// <summary>
    /// Non-plateau types are forwarded to StartDurationInterpolation with the apex as target. This
    /// is the mirror of the check there, so the two methods never call each other back.
    /// </summary>
    public void StartPlateauDurationInterpolation(float startValue, float apex, float duration, EaseType easeType = EaseType.QuadPlateau)
    {
        if (!ALL_PLATEAU_EASE_TYPES.Contains(easeType))
        {
            StartDurationInterpolation(startValue, apex, duration, easeType);
            return;
        }
        m_EaseType = easeType;
        m_StartValue = startValue;
        // Target equals start because the curve ends where it began, and GetDefaultValue returns
        // this value when the run finishes.
        m_TargetValue = startValue;
        m_InterpolationDuration = duration;
        m_ValueModifier = apex;
        m_CurrentEaseTime = ((m_InterpolationDuration <= 0f) ? (-1f) : 0f);
    }

    public void StartPlateauSpeedInterpolation(float startValue, float apex, float speed, EaseType easeType = EaseType.QuadPlateau)
    {
        if (!ALL_PLATEAU_EASE_TYPES.Contains(easeType))
        {
            StartSpeedInterpolation(startValue, apex, speed, easeType);
            return;
        }
        m_EaseType = easeType;
        m_StartValue = startValue;
        m_TargetValue = startValue;
        m_ValueModifier = apex;
        // The path goes up to the apex and back, so the distance is twice the gap: start 0, apex 5
        // and speed 10 give 1 second.
        m_InterpolationDuration = ((speed != 0f) ? (Mathf.Abs((apex - startValue) * 2f) / speed) : 0f);
        m_CurrentEaseTime = ((m_InterpolationDuration <= 0f) ? (-1f) : 0f);
    }

    /// <summary>
    /// Keeps the current value continuous while changing the target. With Linear, start 0, target
    /// 10 and duration 2, the value after 1 second is 5. Calling this with 20 and 4 sets the
    /// modifier to 20, the inverse gives ratio 0.25, and the clock becomes 0.25 * 4 = 1 second.
    /// </summary>
    public void ModifyDurationInterpolation(float newTargetValue, float duration)
    {
        if (!INVERSE_INTERPOLATION_FUNCTIONS.ContainsKey(m_EaseType))
        {
            return;
        }
        // Sampled before any field changes, because the old modifier defines where the curve
        // currently is.
        float value = GetValue(m_EaseType, CurrentRatio, m_ValueModifier, m_StartValue);
        if (ALL_PLATEAU_EASE_TYPES.Contains(m_EaseType))
        {
            m_ValueModifier = newTargetValue;
        }
        else
        {
            m_TargetValue = newTargetValue;
            m_ValueModifier = m_TargetValue - m_StartValue;
        }
        m_InterpolationDuration = duration;
        // An idle instance only has its target and duration updated and stays idle.
        if (IsInterpolating)
        {
            m_CurrentEaseTime = ((m_InterpolationDuration <= 0f) ? (-1f) : (GetRatio(m_EaseType, value, m_ValueModifier, m_StartValue) * m_InterpolationDuration));
        }
    }

    public void ModifySpeedInterpolation(float newTargetValue, float speed)
    {
        if (!INVERSE_INTERPOLATION_FUNCTIONS.ContainsKey(m_EaseType))
        {
            return;
        }
        float value = GetValue(m_EaseType, CurrentRatio, m_ValueModifier, m_StartValue);
        if (ALL_PLATEAU_EASE_TYPES.Contains(m_EaseType))
        {
            m_ValueModifier = newTargetValue;
            m_InterpolationDuration = ((speed != 0f) ? (Mathf.Abs((newTargetValue - m_StartValue) * 2f) / speed) : 0f);
        }
        else
        {
            m_TargetValue = newTargetValue;
            m_ValueModifier = m_TargetValue - m_StartValue;
            m_InterpolationDuration = ((speed != 0f) ? (Mathf.Abs(m_ValueModifier) / speed) : 0f);
        }
        if (IsInterpolating)
        {
            m_CurrentEaseTime = ((m_InterpolationDuration == 0f) ? (-1f) : (GetRatio(m_EaseType, value, m_ValueModifier, m_StartValue) * m_InterpolationDuration));
        }
    }

    /// <summary>
    /// Moves the clock to the point whose curve value equals currentValue, clamped to the run's
    /// span. With a positive duration this also makes an idle instance interpolate again.
    /// </summary>
    public void SetCurrentInterpolationValue(float currentValue)
    {
        if (INVERSE_INTERPOLATION_FUNCTIONS.ContainsKey(m_EaseType))
        {
            m_CurrentEaseTime = Mathf.Clamp01(GetRatio(m_EaseType, currentValue, m_ValueModifier, m_StartValue)) * m_InterpolationDuration;
        }
    }

    public void StopInterpolation()
    {
        m_CurrentEaseTime = -1f;
    }

    /// <summary>
    /// Rewinds a running interpolation to its start; an idle one stays idle.
    /// </summary>
    public void Reset()
    {
        if (IsInterpolating)
        {
            m_CurrentEaseTime = 0f;
        }
    }

    /// <summary>
    /// Meant to be called once per frame. Each call advances the clock before sampling, so the
    /// first call after a Start already returns the value one frame in. Once the clock reaches the
    /// duration, it returns the target (the start for plateau and jump types) and goes idle.
    /// </summary>
    public float GetValue()
    {
        if (!IsInterpolating)
        {
            return GetDefaultValue();
        }
        m_CurrentEaseTime += Time.deltaTime;
        if (m_CurrentEaseTime >= m_InterpolationDuration)
        {
            m_CurrentEaseTime = -1f;
            return GetDefaultValue();
        }
        float num = m_CurrentEaseTime / m_InterpolationDuration;
        if (SPEED_INTERPOLATION_FUNCTIONS.ContainsKey(m_EaseType))
        {
            return SPEED_INTERPOLATION_FUNCTIONS[m_EaseType](num, m_ValueModifier, m_StartValue);
        }
        switch (m_EaseType)
        {
            case EaseType.JumpSteepAscent:
            case EaseType.JumpSteepDescent:
                return JumpInterpolation();
            default:
                return m_TargetValue;
        }
    }

    public static float GetValue(EaseType easeType, float ratio, float modifier, float startValue = 0f)
    {
        if (SPEED_INTERPOLATION_FUNCTIONS.ContainsKey(easeType))
        {
            return SPEED_INTERPOLATION_FUNCTIONS[easeType](ratio, modifier, startValue);
        }
        return startValue;
    }

    /// <summary>
    /// Returns 0, the start of the run, for types without an inverse.
    /// </summary>
    private static float GetRatio(EaseType easeType, float value, float modifier, float startValue = 0f)
    {
        if (INVERSE_INTERPOLATION_FUNCTIONS.ContainsKey(easeType))
        {
            return INVERSE_INTERPOLATION_FUNCTIONS[easeType](value, modifier, startValue);
        }
        return 0f;
    }

    public static float Linear(float ratio, float modifier, float startValue = 0f)
    {
        return modifier * ratio + startValue;
    }

    /// <summary>
    /// When target equals start the modifier is 0, and this division yields infinity or NaN.
    /// </summary>
    private static float InverseLinear(float value, float modifier, float startValue)
    {
        return (value - startValue) / modifier;
    }

    public static float QuadIn(float ratio, float modifier, float startValue = 0f)
    {
        return modifier * Mathf.Pow(ratio, 2f) + startValue;
    }

    private static float InverseQuadIn(float value, float modifier, float startValue)
    {
        // Takes the square root of the covered fraction: start 0, modifier 10 and value 2.5 give
        // sqrt(0.25) = 0.5.
        return Mathf.Pow((value - startValue) / modifier, 0.5f);
    }

    public static float QuadOut(float ratio, float modifier, float startValue = 0f)
    {
        // At r = 0.5 this gives -m * 0.5 * -1.5 = 0.75m, and at r = 1 exactly m.
        return (0f - modifier) * (ratio * (ratio - 2f)) + startValue;
    }

    public static float QuadInOut(float ratio, float modifier, float startValue = 0f)
    {
        // The ratio is doubled so that the first half of the time eases in up to half the modifier
        // and the second half eases out for the rest. For example, r = 0.25 becomes 0.5 and gives
        // 0.125 * modifier.
        ratio *= 2f;
        if (ratio < 1f)
        {
            return 0.5f * modifier * Mathf.Pow(ratio, 2f) + startValue;
        }
        return -0.5f * modifier * ((ratio - 1f) * (ratio - 3f) - 1f) + startValue;
    }

    public static float QuadPlateau(float ratio, float modifier, float startValue = 0f)
    {
        // A parabola in (2r - 1): r = 0 and r = 1 give startValue, and r = 0.5 gives modifier, the
        // apex.
        return (startValue - modifier) * Mathf.Pow(2f * ratio - 1f, 2f) + modifier;
    }

    public static float CubeIn(float ratio, float modifier, float startValue = 0f)
    {
        return modifier * Mathf.Pow(ratio, 3f) + startValue;
    }

    public static float CubeOut(float ratio, float modifier, float startValue = 0f)
    {
        return modifier * (Mathf.Pow(ratio - 1f, 3f) + 1f) + startValue;
    }

    public static float CubeInOut(float ratio, float modifier, float startValue = 0f)
    {
        ratio *= 2f;
        if (ratio < 1f)
        {
            return 0.5f * modifier * Mathf.Pow(ratio, 3f) + startValue;
        }
        return 0.5f * modifier * (Mathf.Pow(ratio - 2f, 3f) + 2f) + startValue;
    }

    public static float CubePlateau(float ratio, float modifier, float startValue = 0f)
    {
        // Maps both halves onto [-1, 0] so the second half mirrors the first. r = 0 and r = 1
        // become -1 (value startValue), and r = 0.5 becomes 0 (value modifier).
        ratio = ((!(ratio < 0.5f)) ? (0f - 2f * ratio + 1f) : (2f * ratio - 1f));
        return (modifier - startValue) * (Mathf.Pow(ratio, 3f) + 1f) + startValue;
    }

    public static float CircIn(float ratio, float modifier, float startValue = 0f)
    {
        return (0f - modifier) * (Mathf.Sqrt(1f - Mathf.Pow(ratio, 2f)) - 1f) + startValue;
    }

    public static float CircOut(float ratio, float modifier, float startValue = 0f)
    {
        return modifier * Mathf.Sqrt(1f - Mathf.Pow(ratio - 1f, 2f)) + startValue;
    }

    public static float CircInOut(float ratio, float modifier, float startValue = 0f)
    {
        ratio *= 2f;
        if (ratio < 1f)
        {
            return -0.5f * modifier * (Mathf.Sqrt(1f - Mathf.Pow(ratio, 2f)) - 1f) + startValue;
        }
        return 0.5f * modifier * (Mathf.Sqrt(1f - Mathf.Pow(ratio - 2f, 2f)) + 1f) + startValue;
    }

    public static float ExpoIn(float ratio, float modifier, float startValue = 0f)
    {
        // Does not start exactly at startValue: r = 0 gives modifier / 1024 + startValue, while r
        // = 1 gives exactly modifier + startValue.
        return modifier * Mathf.Pow(ExpoBase, ratio - 1f) + startValue;
    }

    public static float ExpoOut(float ratio, float modifier, float startValue = 0f)
    {
        // Reaches only 1023/1024 of the modifier at r = 1; GetValue's final target return covers
        // the rest.
        return modifier * (0f - Mathf.Pow(ExpoBase, 0f - ratio) + 1f) + startValue;
    }

    public static float ExpoInOut(float ratio, float modifier, float startValue = 0f)
    {
        ratio *= 2f;
        if (ratio < 1f)
        {
            return 0.5f * modifier * Mathf.Pow(ExpoBase, ratio - 1f) + startValue;
        }
        return 0.5f * modifier * (0f - Mathf.Pow(ExpoBase, 1f - ratio) + 2f) + startValue;
    }

    public static float ExpoPlateau(float ratio, float modifier, float startValue = 0f)
    {
        // Maps r to -r in the first half and to r - 1 in the second. The exponent is then 0 at
        // both ends (value startValue) and -1 in the middle, where the value gets 1023/1024 of the
        // way to the apex.
        ratio = ((!(ratio < 0.5f)) ? (ratio - 1f) : (0f - ratio));
        return (modifier - startValue) * (0f - Mathf.Pow(ExpoBase, 2f * ratio) + 1f) + startValue;
    }

    /// <summary>
    /// With w = pi / duration, the value is w * 0.54956204 * modifier * t * sin(w * t). This is 0
    /// at t = 0 and at t = duration, and it is not offset by m_StartValue.
    /// </summary>
    private float JumpInterpolation()
    {
        float num = (float)Math.PI / m_InterpolationDuration;
        float num2 = num * 0.54956204f * m_ValueModifier;
        float num3 = m_CurrentEaseTime;
        if (m_EaseType == EaseType.JumpSteepAscent)
        {
            // Reversing time puts the steep slope at the start for Ascent. Descent keeps t
            // forward, so it rises slowly and falls steeply at the end.
            num3 = m_InterpolationDuration - m_CurrentEaseTime;
        }
        return num2 * num3 * Mathf.Sin(num * num3);
    }

    private float GetDefaultValue()
    {
        // Plateau and jump runs end back at the start value; all others end at the target.
        if (ALL_PLATEAU_EASE_TYPES.Contains(m_EaseType))
        {
            return m_StartValue;
        }
        return m_TargetValue;
    }
}
