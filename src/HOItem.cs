/*
 * Immutable value describing a collectable item: its id, the GameObject to place in the scene and
 * its base points. Equality and hashing use only the id, so items work as dictionary keys, and the
 * display name comes from localization.
 */
using UnityEngine;
using MIVEFEN.F260.i18n;

public struct HOItem: System.IEquatable<HOItem> {

	private readonly string _id;
	private readonly GameObject go;
	private readonly int _basePoints;

	public HOItem(string id, GameObject gameObject, int basePoints){
		this._id = id;
		this.go = gameObject;
		this._basePoints = basePoints;
	}

	/// <summary>
	/// Default value with a null id, null object and zero points; it equals any item whose id is
	/// null.
	/// </summary>
	public static readonly HOItem NoItem;
	
	// Properties

	/// <summary>
	/// Item id (is unique in the collection)
	/// </summary>
	/// <value>The identifier.</value>
	public string id {
		get{ return this._id; }
	}

	/// <summary>
	/// GameObject with item mesh. This is the object that should be placed on scene somewhere.
	/// </summary>
	public GameObject gameObject{
		get{ return this.go; }
	}

	public int basePoints{
		get{ return this._basePoints; }
	}

	public string name {
		get {
			// The key is built from the id, e.g. id "key" gives "item_name_key"; a missing or
			// empty translation logs a warning and falls back to the raw id.
			string localized = LocalizedText.GetKey ("item_name_"+this._id);
			if (string.IsNullOrEmpty (localized)) {
				Debug.LogWarning ("No key in localizations: `item_name_"+this._id+"`");
				return this._id;
			}
			return localized;
		}
	}

	// For Hashmap

	public override bool Equals (object o)
	{
		if (o == null || o.GetType () != this.GetType ()) {
			return false;
		}
		return this.Equals ((HOItem)o);
	}

	public bool Equals(HOItem item){
		return this._id == item._id;
	}

	public override int GetHashCode ()
	{
		// A null id, as in NoItem, hashes to 0, matching Equals treating two null ids as equal.
		return this._id == null ? 0 : this._id.GetHashCode ();
	}

	public override string ToString ()
	{
		return string.Format ("{0} [{1} points]", this._id, this._basePoints);
	}

	// For operators

	public static bool operator == (HOItem item1, HOItem item2){
		if (object.ReferenceEquals (item1, item2)) {
			return true;
		}
		if (object.ReferenceEquals (item1, null)) {
			return false;
		}
		if (object.ReferenceEquals (item2, null)) {
			return false;
		}
		return item1.Equals(item2);
	}

	public static bool operator != (HOItem item1, HOItem item2){
		return !(item1 == item2);
	}
}
