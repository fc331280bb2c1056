// Stand-in for the iTween tweening library: one iTween component per tween on the target, animated frame by frame in Update.
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class iTween : MonoBehaviour
{
	public enum EaseType
	{
		easeInQuad, easeOutQuad, easeInOutQuad, easeInCubic, easeOutCubic, easeInOutCubic,
		easeInQuart, easeOutQuart, easeInOutQuart, easeInQuint, easeOutQuint, easeInOutQuint,
		easeInSine, easeOutSine, easeInOutSine, easeInExpo, easeOutExpo, easeInOutExpo,
		easeInCirc, easeOutCirc, easeInOutCirc, linear, spring,
		easeInBounce, easeOutBounce, easeInOutBounce, easeInBack, easeOutBack, easeInOutBack,
		easeInElastic, easeOutElastic, easeInOutElastic, punch
	}

	public enum LoopType { none, loop, pingPong }

	// What a tween drives; two running tweens on one object driving the same thing conflict (the newer wins).
	private enum Kind { Move, MoveBy, Scale, PunchScale, PunchPosition, PunchRotation, ShakeRotation, Fade }

	private static readonly List<iTween> s_Tweens = new List<iTween>();

	static iTween()
	{
		PlayerLoop.Resetting += () => s_Tweens.Clear();
	}

	public string type;
	public string method;
	public string _name;
	public float time;
	public float delay;
	public EaseType easeType;
	public LoopType loopType;
	public bool isRunning;
	public bool isPaused;

	private Kind m_Kind;
	private Dictionary<string, object> m_Args;
	private bool m_Started;
	private bool m_Done;
	private bool m_Local;
	private bool m_Reverse;
	private bool m_IgnoreTimeScale;
	private float m_Percentage;
	private float m_DelayLeft;
	private Vector3 m_From;
	private Vector3 m_To;
	private Vector3[] m_Path;
	private Renderer[] m_Renderers;
	private float[] m_FromAlpha;
	private float m_ToAlpha;

	#region Static API

	public static Hashtable Hash(params object[] args)
	{
		Hashtable table = new Hashtable(args.Length / 2);
		for (int i = 0; i + 1 < args.Length; i += 2)
		{
			table[args[i]] = args[i + 1];
		}
		return table;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Move, "move", "to"); }

	public static void MoveBy(GameObject target, Hashtable args) { Launch(target, args, Kind.MoveBy, "move", "by"); }

	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, Kind.Scale, "scale", "to"); }

	public static void PunchScale(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchScale, "punch", "scale"); }

	public static void PunchScale(GameObject target, Vector3 amount, float time) { PunchScale(target, Hash("amount", amount, "time", time)); }

	public static void PunchPosition(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchPosition, "punch", "position"); }

	public static void PunchRotation(GameObject target, Hashtable args) { Launch(target, args, Kind.PunchRotation, "punch", "rotation"); }

	public static void ShakeRotation(GameObject target, Vector3 amount, float time) { Launch(target, Hash("amount", amount, "time", time), Kind.ShakeRotation, "shake", "rotation"); }

	public static void FadeTo(GameObject target, float alpha, float time) { Launch(target, Hash("alpha", alpha, "time", time), Kind.Fade, "color", "fade"); }

	public static void Stop() { Each(t => true, t => t.Dispose()); }

	public static void Stop(GameObject target) { Stop(target, false); }

	public static void Stop(GameObject target, bool includechildren) { Each(t => t.gameObject == target || (includechildren && IsUnder(t.transform, target)), t => t.Dispose()); }

	public static void Stop(GameObject target, string type) { Each(t => t.gameObject == target && MatchesType(t, type), t => t.Dispose()); }

	public static void StopByName(string name) { Each(t => t._name == name, t => t.Dispose()); }

	public static void Pause() { Each(t => true, t => t.isPaused = true); }

	public static void Pause(GameObject target) { Each(t => t.gameObject == target, t => t.isPaused = true); }

	public static void Resume(GameObject target) { Each(t => t.gameObject == target, t => t.isPaused = false); }

	public static int Count() { return Each(t => true, null); }

	public static int Count(GameObject target) { return Each(t => t.gameObject == target, null); }

	// Runs the action on each live tween that matches; returns how many matched.
	private static int Each(Func<iTween, bool> match, Action<iTween> action)
	{
		int count = 0;
		foreach (iTween tween in Live())
		{
			if (match(tween))
			{
				action?.Invoke(tween);
				count++;
			}
		}
		return count;
	}

	#endregion

	#region Launch and lifecycle

	private static void Launch(GameObject target, Hashtable args, Kind kind, string type, string method)
	{
		if (target == null)
		{
			return;
		}
		Dictionary<string, object> map = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);
		if (args != null)
		{
			foreach (DictionaryEntry entry in args)
			{
				map[Convert.ToString(entry.Key)] = entry.Value;
			}
		}
		iTween tween = target.AddComponent<iTween>();
		tween.m_Kind = kind;
		tween.type = type;
		tween.method = method;
		tween.m_Args = map;
		tween._name = map.TryGetValue("name", out object name) ? Convert.ToString(name) : null;
		tween.time = tween.GetFloat("time", 1f);
		tween.delay = tween.GetFloat("delay", 0f);
		tween.m_DelayLeft = tween.delay;
		tween.easeType = map.TryGetValue("easetype", out object ease) ? ToEnum<EaseType>(ease) : EaseType.easeOutExpo;
		tween.loopType = map.TryGetValue("looptype", out object loop) ? ToEnum<LoopType>(loop) : LoopType.none;
		tween.m_Local = tween.GetBool("islocal", false);
		tween.m_IgnoreTimeScale = tween.GetBool("ignoretimescale", false);
		s_Tweens.Add(tween);
	}

	// Tweens still alive, pruned of those whose object is gone.
	private static List<iTween> Live()
	{
		s_Tweens.RemoveAll(t => t == null || t.m_Done);
		return new List<iTween>(s_Tweens);
	}

	private static bool SameArgs(Dictionary<string, object> a, Dictionary<string, object> b)
	{
		if (a.Count != b.Count)
		{
			return false;
		}
		foreach (KeyValuePair<string, object> pair in a)
		{
			if (!b.TryGetValue(pair.Key, out object value) || !Equals(pair.Value, value))
			{
				return false;
			}
		}
		return true;
	}

	private static bool IsUnder(Transform child, GameObject root)
	{
		for (Transform t = child; t != null; t = t.parent)
		{
			if (t.gameObject == root)
			{
				return true;
			}
		}
		return false;
	}

	private static bool MatchesType(iTween tween, string type)
	{
		string full = (tween.type + tween.method).ToLowerInvariant();
		string wanted = type.ToLowerInvariant();
		return full == wanted || tween.type.ToLowerInvariant() == wanted;
	}

	private void Update()
	{
		if (m_Done || isPaused)
		{
			return;
		}
		float dt = m_IgnoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!m_Started)
		{
			m_DelayLeft -= dt;
			if (m_DelayLeft > 0f)
			{
				return;
			}
			// the part of this frame left after the delay runs the tween
			dt = delay > 0f ? -m_DelayLeft : dt;
			TweenStart();
			if (m_Done)
			{
				return;
			}
		}
		m_Percentage = time > 0f ? m_Percentage + dt / time : 1f;
		if (m_Percentage < 1f)
		{
			Apply(m_Reverse ? 1f - m_Percentage : m_Percentage);
			CallBack("onupdate");
			return;
		}
		m_Percentage = 1f;
		Apply(m_Reverse ? 0f : 1f);
		CallBack("onupdate");
		CallBack("oncomplete");
		if (m_Done)
		{
			return;
		}
		if (loopType == LoopType.none)
		{
			Dispose();
		}
		else
		{
			m_Percentage = 0f;
			if (loopType == LoopType.pingPong)
			{
				m_Reverse = !m_Reverse;
			}
		}
	}

	private void OnDestroy()
	{
		m_Done = true;
		isRunning = false;
		s_Tweens.Remove(this);
	}

	private void Dispose()
	{
		if (m_Done)
		{
			return;
		}
		m_Done = true;
		isRunning = false;
		s_Tweens.Remove(this);
		Destroy(this);
	}

	private void TweenStart()
	{
		m_Started = true;
		// a running tween of the same kind on this object gives way to the newer one, unless they are the same request
		foreach (iTween other in Live())
		{
			if (other != this && other.gameObject == gameObject && other.isRunning && other.m_Kind == m_Kind)
			{
				if (SameArgs(other.m_Args, m_Args))
				{
					Dispose();
					return;
				}
				other.Dispose();
			}
		}
		isRunning = true;
		CallBack("onstart");
		if (m_Done)
		{
			return;
		}
		GenerateTargets();
		if (GetFloat("speed", 0f) > 0f)
		{
			time = Distance() / GetFloat("speed", 0f);
		}
	}

	#endregion

	#region Targets and values

	private void GenerateTargets()
	{
		Transform tr = transform;
		switch (m_Kind)
		{
			case Kind.Move:
				m_From = m_Local ? tr.localPosition : tr.position;
				if (m_Args.TryGetValue("path", out object path) && path != null)
				{
					List<Vector3> points = new List<Vector3>();
					if (GetBool("movetopath", true))
					{
						points.Add(m_From);
					}
					foreach (object point in (IEnumerable)path)
					{
						points.Add(point is Transform pt ? (m_Local ? pt.localPosition : pt.position) : (Vector3)point);
					}
					m_Path = points.ToArray();
					m_To = m_Path[m_Path.Length - 1];
				}
				else
				{
					m_To = GetVector("position", m_From, m_Local);
					m_To = Axes(m_To);
				}
				break;
			case Kind.MoveBy:
				m_From = tr.position;
				Vector3 amount = Axes(GetVector("amount", Vector3.zero, false));
				m_To = m_From + tr.rotation * amount;
				break;
			case Kind.Scale:
				m_From = tr.localScale;
				m_To = Axes(GetVector("scale", m_From, true));
				break;
			case Kind.PunchScale:
				m_From = tr.localScale;
				m_To = Axes(GetVector("amount", Vector3.zero, false));
				break;
			case Kind.PunchPosition:
				m_From = tr.localPosition;
				m_To = tr.localRotation * Axes(GetVector("amount", Vector3.zero, false));
				break;
			case Kind.PunchRotation:
			case Kind.ShakeRotation:
				m_From = tr.localEulerAngles;
				m_To = Axes(GetVector("amount", Vector3.zero, false));
				break;
			case Kind.Fade:
				m_Renderers = GetComponentsInChildren<Renderer>(true);
				m_FromAlpha = new float[m_Renderers.Length];
				for (int i = 0; i < m_Renderers.Length; i++)
				{
					m_FromAlpha[i] = GetColor(m_Renderers[i]).a;
				}
				m_ToAlpha = GetFloat("alpha", 0f);
				break;
		}
	}

	// Overrides single components with the "x"/"y"/"z" keys.
	private Vector3 Axes(Vector3 value)
	{
		value.x = GetFloat("x", value.x);
		value.y = GetFloat("y", value.y);
		value.z = GetFloat("z", value.z);
		return value;
	}

	private float Distance()
	{
		if (m_Path != null)
		{
			float length = 0f;
			Vector3 previous = PathPoint(0f);
			for (int i = 1; i <= 20 * m_Path.Length; i++)
			{
				Vector3 next = PathPoint(i / (20f * m_Path.Length));
				length += Vector3.Distance(previous, next);
				previous = next;
			}
			return length;
		}
		return Vector3.Distance(m_From, m_To);
	}

	private void Apply(float percentage)
	{
		Transform tr = transform;
		float e = Ease(easeType, percentage);
		switch (m_Kind)
		{
			case Kind.Move:
				Vector3 position = m_Path != null ? PathPoint(e) : Lerp(m_From, m_To, e);
				if (m_Local)
				{
					tr.localPosition = position;
				}
				else
				{
					tr.position = position;
				}
				break;
			case Kind.MoveBy:
				tr.position = Lerp(m_From, m_To, e);
				break;
			case Kind.Scale:
				tr.localScale = Lerp(m_From, m_To, e);
				break;
			case Kind.PunchScale:
				tr.localScale = m_From + m_To * Punch(percentage);
				break;
			case Kind.PunchPosition:
				tr.localPosition = m_From + m_To * Punch(percentage);
				break;
			case Kind.PunchRotation:
				tr.localEulerAngles = m_From + m_To * Punch(percentage);
				break;
			case Kind.ShakeRotation:
				float left = percentage >= 1f ? 0f : 1f - percentage;
				Vector3 shake = new Vector3(m_To.x * UnityEngine.Random.Range(-1f, 1f), m_To.y * UnityEngine.Random.Range(-1f, 1f), m_To.z * UnityEngine.Random.Range(-1f, 1f));
				tr.localEulerAngles = m_From + shake * left;
				break;
			case Kind.Fade:
				for (int i = 0; i < m_Renderers.Length; i++)
				{
					if (m_Renderers[i] != null)
					{
						Color color = GetColor(m_Renderers[i]);
						color.a = m_FromAlpha[i] + (m_ToAlpha - m_FromAlpha[i]) * e;
						SetColor(m_Renderers[i], color);
					}
				}
				break;
		}
	}

	private static Vector3 Lerp(Vector3 from, Vector3 to, float t)
	{
		return from + (to - from) * t;
	}

	// Catmull-Rom spline through the path points, with the ends mirrored.
	private Vector3 PathPoint(float t)
	{
		int n = m_Path.Length;
		if (n == 1)
		{
			return m_Path[0];
		}
		int segments = n - 1;
		float scaled = Mathf.Clamp(t, 0f, 1f) * segments;
		int i = Mathf.Min((int)scaled, segments - 1);
		float u = scaled - i;
		Vector3 p1 = m_Path[i];
		Vector3 p2 = m_Path[i + 1];
		Vector3 p0 = i > 0 ? m_Path[i - 1] : p1 - (p2 - p1);
		Vector3 p3 = i + 2 < n ? m_Path[i + 2] : p2 + (p2 - p1);
		float u2 = u * u;
		float u3 = u2 * u;
		return (p1 * 2f + (p2 - p0) * u + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * u2 + (p1 * 3f - p0 - p2 * 3f + p3) * u3) * 0.5f;
	}

	private static Color GetColor(Renderer renderer)
	{
		if (renderer is SpriteRenderer sprite)
		{
			return sprite.color;
		}
		return renderer.material != null ? renderer.material.color : Color.white;
	}

	private static void SetColor(Renderer renderer, Color color)
	{
		if (renderer is SpriteRenderer sprite)
		{
			sprite.color = color;
		}
		else if (renderer.material != null)
		{
			renderer.material.color = color;
		}
	}

	#endregion

	#region Curves

	// Rises toward the amount, wobbles and settles back to 0 at the end.
	private static float Punch(float t)
	{
		if (t <= 0f || t >= 1f)
		{
			return 0f;
		}
		float left = 1f - t;
		return left * left * Mathf.Sin(t * 5f * Mathf.PI);
	}

	private static float BounceOut(float t)
	{
		const float k = 7.5625f;
		if (t < 1f / 2.75f)
		{
			return k * t * t;
		}
		if (t < 2f / 2.75f)
		{
			t -= 1.5f / 2.75f;
			return k * t * t + 0.75f;
		}
		if (t < 2.5f / 2.75f)
		{
			t -= 2.25f / 2.75f;
			return k * t * t + 0.9375f;
		}
		t -= 2.625f / 2.75f;
		return k * t * t + 0.984375f;
	}

	private static float PowIn(float t, int p) { return Mathf.Pow(t, p); }

	private static float PowOut(float t, int p) { return 1f - Mathf.Pow(1f - t, p); }

	private static float PowInOut(float t, int p) { return t < 0.5f ? Mathf.Pow(2f, p - 1) * Mathf.Pow(t, p) : 1f - Mathf.Pow(-2f * t + 2f, p) / 2f; }

	public static float Ease(EaseType ease, float t)
	{
		const float back = 1.70158f;
		const float backInOut = back * 1.525f;
		float elastic = 2f * Mathf.PI / 3f;
		float elasticInOut = 2f * Mathf.PI / 4.5f;
		switch (ease)
		{
			case EaseType.linear: return t;
			case EaseType.easeInQuad: return PowIn(t, 2);
			case EaseType.easeOutQuad: return PowOut(t, 2);
			case EaseType.easeInOutQuad: return PowInOut(t, 2);
			case EaseType.easeInCubic: return PowIn(t, 3);
			case EaseType.easeOutCubic: return PowOut(t, 3);
			case EaseType.easeInOutCubic: return PowInOut(t, 3);
			case EaseType.easeInQuart: return PowIn(t, 4);
			case EaseType.easeOutQuart: return PowOut(t, 4);
			case EaseType.easeInOutQuart: return PowInOut(t, 4);
			case EaseType.easeInQuint: return PowIn(t, 5);
			case EaseType.easeOutQuint: return PowOut(t, 5);
			case EaseType.easeInOutQuint: return PowInOut(t, 5);
			case EaseType.easeInSine: return 1f - Mathf.Cos(t * Mathf.PI / 2f);
			case EaseType.easeOutSine: return Mathf.Sin(t * Mathf.PI / 2f);
			case EaseType.easeInOutSine: return (1f - Mathf.Cos(Mathf.PI * t)) / 2f;
			case EaseType.easeInExpo: return t <= 0f ? 0f : Mathf.Pow(2f, 10f * t - 10f);
			case EaseType.easeOutExpo: return t >= 1f ? 1f : 1f - Mathf.Pow(2f, -10f * t);
			case EaseType.easeInOutExpo:
				if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
				return t < 0.5f ? Mathf.Pow(2f, 20f * t - 10f) / 2f : (2f - Mathf.Pow(2f, -20f * t + 10f)) / 2f;
			case EaseType.easeInCirc: return 1f - Mathf.Sqrt(1f - t * t);
			case EaseType.easeOutCirc: return Mathf.Sqrt(1f - (t - 1f) * (t - 1f));
			case EaseType.easeInOutCirc:
				return t < 0.5f ? (1f - Mathf.Sqrt(1f - 4f * t * t)) / 2f : (Mathf.Sqrt(1f - (2f - 2f * t) * (2f - 2f * t)) + 1f) / 2f;
			case EaseType.spring:
				if (t >= 1f) return 1f;
				return 1f - (1f - t) * (1f - t) * Mathf.Cos(t * 3.5f * Mathf.PI);
			case EaseType.easeInBounce: return 1f - BounceOut(1f - t);
			case EaseType.easeOutBounce: return BounceOut(t);
			case EaseType.easeInOutBounce: return t < 0.5f ? (1f - BounceOut(1f - 2f * t)) / 2f : (1f + BounceOut(2f * t - 1f)) / 2f;
			case EaseType.easeInBack: return (back + 1f) * t * t * t - back * t * t;
			case EaseType.easeOutBack: return 1f + (back + 1f) * Mathf.Pow(t - 1f, 3) + back * Mathf.Pow(t - 1f, 2);
			case EaseType.easeInOutBack:
				return t < 0.5f
					? (Mathf.Pow(2f * t, 2) * ((backInOut + 1f) * 2f * t - backInOut)) / 2f
					: (Mathf.Pow(2f * t - 2f, 2) * ((backInOut + 1f) * (t * 2f - 2f) + backInOut) + 2f) / 2f;
			case EaseType.easeInElastic:
				if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
				return -Mathf.Pow(2f, 10f * t - 10f) * Mathf.Sin((t * 10f - 10.75f) * elastic);
			case EaseType.easeOutElastic:
				if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
				return Mathf.Pow(2f, -10f * t) * Mathf.Sin((t * 10f - 0.75f) * elastic) + 1f;
			case EaseType.easeInOutElastic:
				if (t <= 0f || t >= 1f) return t <= 0f ? 0f : 1f;
				return t < 0.5f
					? -(Mathf.Pow(2f, 20f * t - 10f) * Mathf.Sin((20f * t - 11.125f) * elasticInOut)) / 2f
					: Mathf.Pow(2f, -20f * t + 10f) * Mathf.Sin((20f * t - 11.125f) * elasticInOut) / 2f + 1f;
			case EaseType.punch: return Punch(t);
		}
		return t;
	}

	#endregion

	#region Arguments and callbacks

	private float GetFloat(string key, float fallback)
	{
		return m_Args.TryGetValue(key, out object value) && value != null ? Convert.ToSingle(value) : fallback;
	}

	private bool GetBool(string key, bool fallback)
	{
		return m_Args.TryGetValue(key, out object value) && value != null ? Convert.ToBoolean(value) : fallback;
	}

	private Vector3 GetVector(string key, Vector3 fallback, bool local)
	{
		if (!m_Args.TryGetValue(key, out object value) || value == null)
		{
			return fallback;
		}
		if (value is Transform t)
		{
			return key == "scale" ? t.localScale : (local ? t.localPosition : t.position);
		}
		if (value is Vector2 v2)
		{
			return new Vector3(v2.x, v2.y, fallback.z);
		}
		return (Vector3)value;
	}

	private static T ToEnum<T>(object value) where T : struct
	{
		if (value is T typed)
		{
			return typed;
		}
		if (value is string text)
		{
			return (T)Enum.Parse(typeof(T), text, true);
		}
		return (T)Enum.ToObject(typeof(T), Convert.ToInt32(value));
	}

	// Sends the named message (with the "...params" value if given) to the "...target" object, the tweened one by default.
	private void CallBack(string key)
	{
		if (!m_Args.TryGetValue(key, out object callback) || callback == null)
		{
			return;
		}
		m_Args.TryGetValue(key + "params", out object param);
		if (callback is Delegate action)
		{
			action.DynamicInvoke(action.Method.GetParameters().Length == 0 ? null : new object[] { param });
			return;
		}
		GameObject target = m_Args.TryGetValue(key + "target", out object t) && t is GameObject go ? go : gameObject;
		if (target == null)
		{
			return;
		}
		target.SendMessage(Convert.ToString(callback), param, SendMessageOptions.DontRequireReceiver);
	}

	#endregion
}
