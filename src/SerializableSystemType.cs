/*
 * Only the assembly-qualified name is serialized. The Type is resolved lazily on first access and
 * cached in a non-serialized field. Name and ToString fall back to the stored string while the
 * type cannot be resolved. Equality and hashing compare the resolved Types, so two instances
 * naming the same type are equal.
 */
using System;
using UnityEngine;

/// <summary>
/// A System.Type kept in serialized data by its assembly-qualified name.
/// </summary>
[Serializable]
public class SerializableSystemType
{
	[SerializeField]
	private string assemblyQualifiedName;

	/// <summary>
	/// Not serialized, so after deserialization this is null until SystemType resolves it again.
	/// </summary>
	[NonSerialized]
	private Type systemType;

	public SerializableSystemType(Type type)
	{
		systemType = type;
		assemblyQualifiedName = type.AssemblyQualifiedName;
	}

	public Type SystemType
	{
		get
		{
			if (systemType == null && !string.IsNullOrEmpty(assemblyQualifiedName))
			{
				// Type.GetType returns null for a name it cannot find, so the lookup is retried on
				// every access until it succeeds.
				systemType = Type.GetType(assemblyQualifiedName);
			}
			return systemType;
		}
	}

	public string Name
	{
		get { return SystemType != null ? SystemType.Name : assemblyQualifiedName; }
	}

	public override string ToString()
	{
		return SystemType != null ? SystemType.FullName : assemblyQualifiedName;
	}

	public override bool Equals(object obj)
	{
		// Two instances whose types both fail to resolve compare equal, since null == null.
		return this == obj as SerializableSystemType;
	}

	public override int GetHashCode()
	{
		// Unresolved instances hash to 0, in line with == treating them as equal.
		return SystemType != null ? SystemType.GetHashCode() : 0;
	}

	public static bool operator ==(SerializableSystemType a, SerializableSystemType b)
	{
		if (ReferenceEquals(a, b))
		{
			return true;
		}
		if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
		{
			return false;
		}
		return a.SystemType == b.SystemType;
	}

	public static bool operator !=(SerializableSystemType a, SerializableSystemType b)
	{
		return !(a == b);
	}
}
