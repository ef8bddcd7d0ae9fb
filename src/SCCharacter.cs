/*
 * Immutable character record with culprit, interrogated and wrongly-accused flags, a cost and an
 * image path, plus a pipe-separated text form for saving and loading. Each state change returns a
 * modified copy instead of altering the value. Equality and hashing use only id,
 * interrogateDialogId and isCulprit, so copies that differ in state still compare equal.
 */
using System;

public struct SCCharacter : IEquatable<SCCharacter>
{

    public readonly string id;
    public readonly string name;
    public readonly string interrogateDialogId;
    public readonly bool isCulprit;
    public readonly bool interrogated;
    public readonly bool wronglyAccused;
    public readonly int cost;
    public readonly string imagePath;

    public SCCharacter(string id, string name, string interrogateDialogId, bool isCulprit, bool interrogated, int cost, bool wronglyAccused, string imagePath)
    {
        this.id = id;
        this.name = name;
        this.interrogateDialogId = interrogateDialogId;
        this.isCulprit = isCulprit;
        this.interrogated = interrogated;
        this.cost = cost;
        this.wronglyAccused = wronglyAccused;
        this.imagePath = imagePath;

        // Every construction logs, including each copy made by Interrogate, SetCost and
        // WronglyAccused.
        UnityEngine.Debug.Log("Creating character: " + this);
    }

    public SCCharacter Interrogate()
    {
        UnityEngine.Debug.Log("Interrogate");

        return new SCCharacter(id, name, interrogateDialogId, isCulprit, true, cost, wronglyAccused, imagePath);
    }

    #region Equality / Add overrides

    public override bool Equals(object other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        if (other == null || other.GetType() != GetType())
        {
            return false;
        }

        return Equals((SCCharacter)other);
    }

    public bool Equals(SCCharacter other)
    {
        return String.Equals(id, other.id) && String.Equals(interrogateDialogId, other.interrogateDialogId) && isCulprit == other.isCulprit;
    }

    public override int GetHashCode()
    {
        // Null strings hash as empty, and the culprit flag XORs in one of two complementary bit
        // patterns, so otherwise identical culprit and non-culprit values hash differently.
        return (id ?? String.Empty).GetHashCode() ^ (interrogateDialogId ?? String.Empty).GetHashCode() ^ (isCulprit ? 0x55555555 : unchecked((int)0xAAAAAAAA));
    }


    public override string ToString()
    {
        return string.Format("[SCCharacter: id={0} name={1} dialog={2} culprit={3} interrogated={4} cost={5}", id, name, interrogateDialogId, isCulprit, interrogated, cost);
    }

    #endregion

    public static SCCharacter Deserialize(string serializedChar)
    {
        // Field order is id, name, dialog id, culprit, interrogated, cost, wrongly accused, image
        // path, with "1" meaning true. Cost falls back to 0 and wronglyAccused to false when their
        // fields are absent, yet index 7 is read unconditionally, so fewer than eight fields
        // throws, as does a non-numeric cost.
        var splits = serializedChar.Split('|');

        return new SCCharacter(splits[0], splits[1], splits[2], splits[3].Equals("1"), splits[4].Equals("1"), splits.Length > 5 ? Int32.Parse(splits[5]) : 0, splits.Length > 6 && splits[6].Equals("1"), splits[7]);
    }

    public static string Serialize(SCCharacter character)
    {
        // Writes the eight fields in the order Deserialize reads them; string fields must not
        // contain '|' or reading back shifts every later field.
        return string.Format("{0}|{1}|{2}|{3}|{4}|{5}|{6}|{7}", character.id, character.name, character.interrogateDialogId,
            character.isCulprit ? '1' : '0', character.interrogated ? '1' : '0', character.cost, character.wronglyAccused ? '1' : '0', character.imagePath);
    }

    public SCCharacter SetCost(int cost)
    {
        return new SCCharacter(id, name, interrogateDialogId, isCulprit, interrogated, cost, wronglyAccused, imagePath);
    }

    public SCCharacter WronglyAccused()
    {
        return new SCCharacter(id, name, interrogateDialogId, isCulprit, interrogated, cost, true, imagePath);
    }

    public static bool operator ==(SCCharacter ch1, SCCharacter ch2)
    {
        if (ReferenceEquals(ch1, ch2))
        {
            return true;
        }

        if (ReferenceEquals(ch1, null))
        {
            return false;
        }
        if (ReferenceEquals(ch2, null))
        {
            return false;
        }

        return ch1.Equals(ch2);
    }

    public static bool operator !=(SCCharacter ch1, SCCharacter ch2)
    {
        return !(ch1 == ch2);
    }
}
