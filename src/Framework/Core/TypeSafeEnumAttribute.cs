using System;
using UnityEngine;

/// <summary>
/// Marks a string field (or a list of strings) as holding the name of a value of a TypeSafeEnum type,
/// so the inspector can offer that type's values.
/// </summary>
[AttributeUsage(AttributeTargets.Field, AllowMultiple = false, Inherited = true)]
public class TypeSafeEnumAttribute : PropertyAttribute
{
	#region Private Fields

	private readonly Type m_Type;

	#endregion

	#region Constructor

	public TypeSafeEnumAttribute(Type type)
	{
		m_Type = type;
	}

	#endregion

	#region Public Properties

	/// <summary>
	/// The TypeSafeEnum type whose values the field holds.
	/// </summary>
	public Type Type
	{
		get { return m_Type; }
	}

	#endregion
}
