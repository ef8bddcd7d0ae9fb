/*
 * Value type wrapping a single string id; equality, hashing and ToString all depend on that id
 * alone.
 */
using System;

public struct FMGItem: IEquatable<FMGItem> {
    private readonly String _id;
    
    public FMGItem(String id) {
        this._id = id;
    }
    
    public String id => _id;

    public override Boolean Equals(System.Object o) {
        if (o == null || o.GetType() != GetType()) {
            return false;
        }
        return this.Equals((FMGItem) o);
    }

    public bool Equals(FMGItem other) {
        // Ordinal comparison through String.Equals; two items with null ids, such as
        // default(FMGItem), are equal.
        return String.Equals(this._id, other._id);
    }

    public override int GetHashCode() {
        // A null id hashes to 0, which agrees with Equals treating two nulls as equal.
        return this._id == null ? 0 : this._id.GetHashCode();
    }

    public override string ToString() {
        return $"[FMGItem '{this._id}']";
    }

    public static bool operator ==(FMGItem item1, FMGItem item2) {
        if (ReferenceEquals(item1, item2)) {
            return true;
        }
        if (ReferenceEquals(item1, null)) {
            return false;
        }
        if (ReferenceEquals(item2, null)) {
            return false;
        }
        return item1.Equals(item2);
    }

    public static bool operator !=(FMGItem item1, FMGItem item2) {
        return !(item1 == item2);
    }
}
