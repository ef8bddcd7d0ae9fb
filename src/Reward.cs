/*
 * Immutable value pairing a reward kind with an amount, compared by value on both fields.
 */
using UnityEngine;
using MIVEFEN.F260.i18n;

public struct Reward : System.IEquatable<Reward>
{

    public enum Type
    {
        NoReward = 0,
        Money = 1,
        Stars = 2,

        Energy = 3,

        // Tiles 2
        Hint = 10,
        FullCombo = 11,

        // SC's
        Avatar = 100
    }

    public readonly Type type;
    // Not used for Avatars
    public readonly int amount;

    /// <summary>
    /// amount defaults to 1, so new Reward(Type.Money) means one unit of money.
    /// </summary>
    public Reward(Type type, int amount = 1)
    {
        this.type = type;
        this.amount = amount;
    }

    #region Equality / Add overrides

    public override bool Equals(object other)
    {
        if (ReferenceEquals(this, other))
        {
            return true;
        }

        // Null or any object that is not exactly a Reward compares unequal; otherwise it is
        // unboxed and compared field by field.
        if (other == null || other.GetType() != GetType())
        {
            return false;
        }

        return Equals((Reward)other);
    }

    public bool Equals(Reward other)
    {
        return type == other.type && amount == other.amount;
    }

    public override int GetHashCode()
    {
        // Shifts the amount past the low three bits and ORs in the type code, e.g. Money x5 gives
        // (5 << 3) | 1 = 41.
        return (amount << 3) | ((int)type);
    }


    public override string ToString()
    {
        return string.Format("[Reward: {0} x{1}]", type, amount);
    }

    public static bool operator ==(Reward r1, Reward r2)
    {
        if (ReferenceEquals(r1, r2))
        {
            return true;
        }

        if (ReferenceEquals(r1, null))
        {
            return false;
        }
        if (ReferenceEquals(r2, null))
        {
            return false;
        }

        return r1.Equals(r2);
    }

    public static bool operator !=(Reward r1, Reward r2)
    {
        return !(r1 == r2);
    }

    #endregion
}
