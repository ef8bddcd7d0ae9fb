/*
 * Immutable avatar skin identified by id, with a name, unlock level and price; its sprite loads
 * lazily from Resources into a static cache keyed by id. Equality and hashing use the id alone.
 */
using UnityEngine;
using System.Collections.Generic;

using MIVEFEN.F260.i18n;

[System.Serializable]
public struct Skin : System.IEquatable<Skin>
{
    public readonly int id;
    public readonly string name;
    public readonly int minLevel;
    public readonly int price;

    public Skin(int id, string name, int minLevel, int price)
    {
        this.id = id;
        this.name = name;
        this.minLevel = minLevel;
        this.price = price;
    }

    private static Dictionary<int, Sprite> _cache = new Dictionary<int, Sprite>();

    public Sprite sprite
    {
        get
        {
            // Reloads when the id is absent or its cached sprite compares null, e.g. a destroyed
            // asset or nothing found at "avatar/" + name.
            if (!_cache.ContainsKey(id) || _cache[id] == null)
            {
                _cache[id] = Resources.Load<Sprite>("avatar/" + name);
            }

            return _cache[id];
        }
    }

    public override bool Equals(object o)
    {
        if (o == null || o.GetType() != GetType())
        {
            return false;
        }
        return Equals((Skin)o);
    }

    public bool Equals(Skin skin)
    {
        return id == skin.id;
    }

    public override int GetHashCode()
    {
        return id.GetHashCode();
    }

    public string getReadableName()
    {
        return getReadableName(id);
    }

    public static string getReadableName(int id){
        // Uses key "skin_name_" plus the id, e.g. id 3 reads "skin_name_3"; the name field plays
        // no part.
        return LocalizedText.GetKey("skin_name_"+id);
    }

    public static bool operator ==(Skin sk1, Skin sk2)
    {
        if (ReferenceEquals(sk1, sk2))
        {
            return true;
        }

        if (ReferenceEquals(sk1, null))
        {
            return false;
        }
        if (ReferenceEquals(sk2, null))
        {
            return false;
        }

        return sk1.Equals(sk2);
    }

    public static bool operator !=(Skin sk1, Skin sk2)
    {
        return !(sk1 == sk2);
    }
}
