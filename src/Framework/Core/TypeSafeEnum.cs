using System;
using System.Collections.Generic;
using System.Reflection;

/// <summary>
/// String backed enumeration. Subclasses declare their values as static readonly fields holding a
/// new instance (<c>public static readonly eX NAME = new eX();</c>); the value of an instance is the
/// name of the static field that holds it. Instances compare by type and value, so they can be used
/// as dictionary keys and converted back and forth from their names.
/// </summary>
public abstract class TypeSafeEnum
{
	#region Private Fields

	private string m_Value;

	// All values of a TypeSafeEnum type, in declaration order, once every field is assigned.
	private static readonly Dictionary<Type, List<TypeSafeEnum>> s_ValuesByType = new Dictionary<Type, List<TypeSafeEnum>>();
	private static readonly object s_Lock = new object();

	#endregion

	#region Constructor

	protected TypeSafeEnum()
	{
	}

	#endregion

	#region Public Properties

	/// <summary>
	/// The name of the static field holding this instance.
	/// </summary>
	public string Value
	{
		get
		{
			if (m_Value == null)
			{
				m_Value = FindFieldName();
			}
			return m_Value;
		}
	}

	/// <summary>
	/// Every value declared by this instance's type, in declaration order.
	/// </summary>
	public List<TypeSafeEnum> Values
	{
		get { return new List<TypeSafeEnum>(GetValues(GetType())); }
	}

	#endregion

	#region Public Methods

	public override string ToString()
	{
		return Value;
	}

	public override bool Equals(object obj)
	{
		if (ReferenceEquals(this, obj))
		{
			return true;
		}

		TypeSafeEnum other = obj as TypeSafeEnum;
		if (ReferenceEquals(other, null) || other.GetType() != GetType())
		{
			return false;
		}

		string value = Value;
		return value != null && value == other.Value;
	}

	public override int GetHashCode()
	{
		string value = Value;
		return value == null ? GetType().GetHashCode() : (GetType().GetHashCode() * 397) ^ value.GetHashCode();
	}

	public static bool operator ==(TypeSafeEnum a, TypeSafeEnum b)
	{
		if (ReferenceEquals(a, b))
		{
			return true;
		}
		if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
		{
			return false;
		}
		return a.Equals(b);
	}

	public static bool operator !=(TypeSafeEnum a, TypeSafeEnum b)
	{
		return !(a == b);
	}

	/// <summary>
	/// The name of a value; lets any TypeSafeEnum be used where a string is expected.
	/// </summary>
	public static implicit operator string(TypeSafeEnum typeSafeEnum)
	{
		return ReferenceEquals(typeSafeEnum, null) ? null : typeSafeEnum.Value;
	}

	/// <summary>
	/// Returns the value of type T named <paramref name="value"/>.
	/// A null name gives null; an unknown name throws an InvalidCastException.
	/// </summary>
	public static T CastedImplicitOperator<T>(string value) where T : TypeSafeEnum
	{
		if (value == null)
		{
			return null;
		}

		TypeSafeEnum result = FindValue(typeof(T), value);
		if (ReferenceEquals(result, null))
		{
			throw new InvalidCastException(string.Format("\"{0}\" is not a value of {1}.", value, typeof(T).Name));
		}
		return (T)result;
	}

	/// <summary>
	/// Returns the value named <paramref name="value"/> from the TypeSafeEnum type that calls it
	/// (a subclass's implicit operator), or from the only TypeSafeEnum type that declares that name.
	/// An unknown name throws an InvalidCastException.
	/// </summary>
	[System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
	public static TypeSafeEnum ImplicitOperator(string value)
	{
		if (value == null)
		{
			return null;
		}

		// The declaring type of the calling conversion operator, when the stack shows it.
		System.Diagnostics.StackTrace trace = new System.Diagnostics.StackTrace(1, false);
		for (int i = 0; i < trace.FrameCount; ++i)
		{
			MethodBase method = trace.GetFrame(i).GetMethod();
			Type caller = method != null ? method.DeclaringType : null;
			if (caller != null && caller != typeof(TypeSafeEnum) && typeof(TypeSafeEnum).IsAssignableFrom(caller))
			{
				TypeSafeEnum fromCaller = FindValue(caller, value);
				if (!ReferenceEquals(fromCaller, null))
				{
					return fromCaller;
				}
			}
		}

		// Otherwise the only type declaring that name.
		TypeSafeEnum found = null;
		foreach (Type type in typeof(TypeSafeEnum).Assembly.GetTypes())
		{
			if (type.IsAbstract || !typeof(TypeSafeEnum).IsAssignableFrom(type))
			{
				continue;
			}

			TypeSafeEnum candidate = FindValue(type, value);
			if (!ReferenceEquals(candidate, null))
			{
				if (!ReferenceEquals(found, null))
				{
					throw new InvalidCastException(string.Format("\"{0}\" names values of several types; cast with CastedImplicitOperator<T>.", value));
				}
				found = candidate;
			}
		}

		if (ReferenceEquals(found, null))
		{
			throw new InvalidCastException(string.Format("\"{0}\" is not a TypeSafeEnum value.", value));
		}
		return found;
	}

	/// <summary>
	/// Looks up the value of type T named <paramref name="value"/> without throwing.
	/// </summary>
	public static bool TrySafeCast<T>(string value, out T result) where T : TypeSafeEnum
	{
		result = null;
		if (string.IsNullOrEmpty(value))
		{
			return false;
		}

		result = FindValue(typeof(T), value) as T;
		return !ReferenceEquals(result, null);
	}

	#endregion

	#region Private Methods

	private static TypeSafeEnum FindValue(Type type, string name)
	{
		List<TypeSafeEnum> values = GetValues(type);
		for (int i = 0; i < values.Count; ++i)
		{
			if (values[i].Value == name)
			{
				return values[i];
			}
		}
		return null;
	}

	/// <summary>
	/// The static fields of <paramref name="type"/> holding instances of it, in declaration order.
	/// Cached once every such field has been assigned (a value read during static initialisation
	/// is not cached, so later fields are not missed).
	/// </summary>
	private static List<TypeSafeEnum> GetValues(Type type)
	{
		lock (s_Lock)
		{
			List<TypeSafeEnum> cached;
			if (s_ValuesByType.TryGetValue(type, out cached))
			{
				return cached;
			}
		}

		// Runs the type's static initialiser if it has not run yet.
		System.Runtime.CompilerServices.RuntimeHelpers.RunClassConstructor(type.TypeHandle);

		List<TypeSafeEnum> values = new List<TypeSafeEnum>();
		bool isComplete = true;
		foreach (FieldInfo field in GetValueFields(type))
		{
			TypeSafeEnum value = field.GetValue(null) as TypeSafeEnum;
			if (ReferenceEquals(value, null))
			{
				isComplete = false;
				continue;
			}
			if (value.GetType() == type && !values.Exists(v => ReferenceEquals(v, value)))
			{
				values.Add(value);
			}
		}

		if (isComplete)
		{
			lock (s_Lock)
			{
				s_ValuesByType[type] = values;
			}
		}
		return values;
	}

	private static List<FieldInfo> GetValueFields(Type type)
	{
		List<FieldInfo> fields = new List<FieldInfo>();
		foreach (FieldInfo field in type.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
		{
			if (typeof(TypeSafeEnum).IsAssignableFrom(field.FieldType) && field.FieldType.IsAssignableFrom(type))
			{
				fields.Add(field);
			}
		}
		fields.Sort((a, b) => a.MetadataToken.CompareTo(b.MetadataToken));
		return fields;
	}

	private string FindFieldName()
	{
		for (Type type = GetType(); type != null && type != typeof(TypeSafeEnum); type = type.BaseType)
		{
			foreach (FieldInfo field in GetValueFields(type))
			{
				if (ReferenceEquals(field.GetValue(null), this))
				{
					return field.Name;
				}
			}
		}
		return null;
	}

	#endregion
}
