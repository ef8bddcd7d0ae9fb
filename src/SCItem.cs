/*
 * Immutable value for an item that holds an id, name, dialog id, examined flag, cost and
 * investigate time. Changes never alter an instance; each method returns a modified copy. Equality
 * and hashing use only the id, name and dialog, so copies that differ only in examined state, cost
 * or time compare equal.
 */
using UnityEngine;

public struct SCItem:System.IEquatable<SCItem> {
	private readonly string _id;
	private readonly string _name;
	private readonly string _investigate_dialog;
	private readonly bool _alreadyExamined;
	private readonly int _cost;
	private readonly int _investigateTime;

	public SCItem(string id, string name, string dialog, bool examined, int cost, int investigateTime) {
		_id = id;
		_name = name;
		_investigate_dialog = dialog;
		_alreadyExamined = examined;
		_cost = cost;
		_investigateTime = investigateTime;
	}

	/// <summary>
	/// The short form gives an empty dialog, not examined, cost 0 and time 0.
	/// </summary>
	public SCItem(string id, string name) : this(id, name, string.Empty, false, 0, 0) {}

	public string id { get { return _id; } }
	public string name { get { return _name; } }
	public string dialogId { get { return _investigate_dialog; } }
	public bool alreadyExamined { get { return _alreadyExamined; } }
	public int cost { get { return _cost; } }
	public int investigateTime { get { return _investigateTime; } }
	
	public override bool Equals(object other) {
		if (System.Object.ReferenceEquals(this, other))
		{
			return true;
		}
		
		if (other == null || other.GetType() != this.GetType())
		{
			return false;
		}

		return Equals((SCItem)other);
	}

	/// <summary>
	/// Ordinal comparison of the three identity fields, where null equals null but not the empty
	/// string.
	/// </summary>
	public bool Equals(SCItem other) {
		return string.Equals(_id, other._id) 
			&& string.Equals(_name, other._name) 
				&& string.Equals(_investigate_dialog, other._investigate_dialog);
	}

	/// <summary>
	/// Null fields hash as the empty string, so a null id and an empty id share a hash even though
	/// Equals tells them apart.
	/// </summary>
	public override int GetHashCode() {
		return (id ?? string.Empty).GetHashCode() 
				^ (_name ?? string.Empty).GetHashCode() 
				^ (_investigate_dialog ?? string.Empty).GetHashCode();
	}

	public override string ToString()
	{
		return string.Format("[SCItem: id={0} name={1} dialog={2} examined={3} cost={4}]", _id, _name, _investigate_dialog, _alreadyExamined, _cost);
	}

	/// <summary>
	/// Sets the examined flag and also zeroes cost and investigate time, yet the copy still equals
	/// the original.
	/// </summary>
	public SCItem Examine(){ return new SCItem(_id, _name, _investigate_dialog, true, 0, 0); }

	/// <summary>
	/// All other fields are copied unchanged.
	/// </summary>
	public SCItem SetCost(int cost) { return new SCItem(_id, _name, _investigate_dialog, _alreadyExamined, cost, _investigateTime); }

	/// <summary>
	/// All other fields are copied unchanged.
	/// </summary>
	public SCItem SetInvestigateTime(int time){ return new SCItem(_id, _name, _investigate_dialog, _alreadyExamined, _cost, time); }

	public static bool operator ==(SCItem item1, SCItem item2) {
		if (System.Object.ReferenceEquals(item1, item2))
		{
			return true;
		}
		
		if (System.Object.ReferenceEquals(item1, null))
		{
			return false;
		}
		
		if (System.Object.ReferenceEquals(item2, null))
		{
			return false;
		}
		
		return item1.Equals(item2);
	}
	
	public static bool operator !=(SCItem item1, SCItem item2) {
		// Defined as the negation of ==, which ends in Equals(SCItem).
		return !(item1 == item2);
	}
}
