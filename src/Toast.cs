/*
 * Holds an immutable toast made of an id, a raise time and a seen flag; marking it seen returns a
 * new copy rather than changing it, and equality and hashing compare only id and raise time.
 */
using System;
using UnityEngine;

[Serializable]
public struct Toast : IEquatable<Toast>
{
	public readonly string id;
	public readonly DateTime raiseDate;

	public readonly bool seen;

	public Toast(string id)
	{
		this.id = id;
		raiseDate = DateTimeHelper.GetUtc();
		seen = false;
	}
	
	public Toast(string id, DateTime raiseDate)
	{
		this.id = id;
		this.raiseDate = raiseDate;
		seen = false;
	}

	public Toast(string id, DateTime raiseDate, bool seen)
	{
		this.id = id;
		this.raiseDate = raiseDate;
		this.seen = seen;
	}
	
	/// <summary>
	/// Returns a copy with seen set to true, keeping id and raiseDate, so the copy still equals the
	/// original.
	/// </summary>
	public Toast Seen()
	{
		return new Toast(id, raiseDate, true);
	}
	
	#region Struct Boilerplate
	
	public override bool Equals(object other)
	{
		if (other == null || other.GetType() != GetType())
		{
			return false;
		}
		
		return Equals((Toast) other);
	}
	
	public bool Equals(Toast other)
	{
		// A null id matches only another null id; seen is ignored.
		return raiseDate == other.raiseDate && (id != null && id.Equals(other.id) || id == null && other.id == null);
	}

	public override int GetHashCode()
	{
		int result = raiseDate.GetHashCode();
		
		if (id != null)
		{
			result = result ^ id.GetHashCode();
		}

		return result;
	}
	
	public override string ToString()
	{
		// Trailing marker: * when seen, . when raiseDate is still in the future, ! otherwise.
		return string.Format("[Toast: {0} @ {1} {2}]", id, raiseDate, seen ? "*" : raiseDate > DateTimeHelper.GetUtc() ? "." : "!");
	}

	public static bool operator==(Toast item1, Toast item2)
	{
		if (ReferenceEquals(item1, item2))
		{
			return true;
		}
	
		if (ReferenceEquals(item1, null))
		{
			return false;
		}
		
		if (ReferenceEquals(item2, null))
		{
			return false;
		}
		
		return item1.Equals(item2);
	}

	public static bool operator!=(Toast item1, Toast item2)
	{
		return !(item1 == item2);
	}
	
	#endregion
}
