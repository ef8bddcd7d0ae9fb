/*
 * Holds three text values with carriage returns stripped and an optional end callback, all fixed
 * at construction. The struct offers value equality through Equals, GetHashCode and the == and !=
 * operators for comparison and hashing.
 */
using System;

public struct FMGSetupData : IEquatable<FMGSetupData>
{
    private readonly string _bg;

    private readonly string _itemSet;

    private readonly string _evidence;

    private readonly Action _endCallback;

    /// <summary>
    /// Each text argument must be non-null because Replace is called on it, while the callback may
    /// be null; stripping makes "a\r\nb" and "a\nb" store the same value.
    /// </summary>
    public FMGSetupData(string bg, string itemSet, string evidence, Action endCallback)
    {
        _bg = bg.Replace("\r", string.Empty);
        _itemSet = itemSet.Replace("\r", string.Empty);
        _evidence = evidence.Replace("\r", string.Empty);
        _endCallback = endCallback;
    }

    public string bg
    {
        get
        {
            return _bg;
        }
    }

    public string itemSet
    {
        get
        {
            return _itemSet;
        }
    }

    public string evidence
    {
        get
        {
            return _evidence;
        }
    }

    public Action endCallback
    {
        get
        {
            return _endCallback;
        }
    }

    public override bool Equals(object o)
    {
        // A null or any other runtime type is never equal, so the cast below cannot fail.
        if (o == null || o.GetType() != GetType())
        {
            return false;
        }
        return Equals((FMGSetupData)o);
    }

    public bool Equals(FMGSetupData other)
    {
        // Strings compare by content and delegates by target and method.
        return _bg == other._bg && _itemSet == other._itemSet && _endCallback == other._endCallback;
    }

    public override int GetHashCode()
    {
        int hash = 0;
        if (_bg != null)
        {
            hash ^= _bg.GetHashCode();
        }
        if (_itemSet != null)
        {
            hash ^= _itemSet.GetHashCode();
        }
        if (_endCallback != null)
        {
            hash = _endCallback.GetHashCode();
        }
        return hash;
    }

    public static bool operator ==(FMGSetupData data1, FMGSetupData data2)
    {
        if (object.ReferenceEquals(data1, data2))
        {
            return true;
        }
        if (object.ReferenceEquals(data1, null))
        {
            return false;
        }
        if (object.ReferenceEquals(data2, null))
        {
            return false;
        }
        return data1.Equals(data2);
    }

    public static bool operator !=(FMGSetupData data1, FMGSetupData data2)
    {
        // Defined as the negation of ==, so both operators always agree.
        return !(data1 == data2);
    }
}
