/*
 * Parses one tab-separated script line into an immutable action: the first field names the action
 * kind and the following fields fill up to three string parameters whose meaning depends on the
 * kind. An unknown kind throws. A parsed action has no callback; SetCallback returns a copy with
 * one attached and leaves the original unchanged. Equality and hashing look only at the kind and
 * the first two parameters.
 */
using System;

public struct SCAction : IEquatable<SCAction>
{

    public enum Type
    {
        // params
        HiddenObjects = 0,
        Investigate = 1,
        Interrogate = 2,
        CleanMinigame = 3,
        FindMinigame = 4,
        PuzzleMinigame = 5,
        Dialog = 6,
        IndicateCulprit = 7,
        AddCharacter = 8,
        AddItem = 9,

        ShowMoral = 10
    }

    private readonly Type _type;

    public Type type
    {
        get
        {
            return _type;
        }
    }

    private readonly string _param1;

    public string param1
    {
        get
        {
            return _param1;
        }
    }

    private readonly string _param2;

    public string param2
    {
        get
        {
            return _param2;
        }
    }

    private readonly string _param3;

    public string param3
    {
        get
        {
            return _param3;
        }
    }

    private readonly Action _callback;

    public Action callback
    {
        get
        {
            return _callback;
        }
    }

    public override bool Equals(object o)
    {
        if (o == null || o.GetType() != GetType())
        {
            return false;
        }

        return Equals((SCAction)o);
    }

    public bool Equals(SCAction other)
    {
        // param3 and the callback are not compared, which matches GetHashCode mixing only type,
        // param1 and param2.
        return _type == other._type && string.Equals(_param1, other._param1) && string.Equals(_param2, other._param2);
    }

    public override int GetHashCode()
    {
        // The type goes into the high 16 bits and each non-null parameter's hash is XORed in; a
        // null parameter contributes nothing.
        int hash = ((int)_type) << 16;
        if (_param1 != null)
        {
            hash ^= _param1.GetHashCode();
        }
        if (_param2 != null)
        {
            hash ^= _param2.GetHashCode();
        }

        // Two rounds of shift-xor-multiply and a final shift-xor spread the bits over the whole
        // int; overflow in the multiply wraps unless the build enables checked arithmetic.
        hash = ((hash >> 16) ^ hash) * 0x45d9f3b;
        hash = ((hash >> 16) ^ hash) * 0x45d9f3b;
        hash = ((hash >> 16) ^ hash);
        return hash;
    }

    public SCAction(string line)
    {
        // A struct constructor must assign every field, so all start null and each branch sets
        // only what its kind uses.
        _callback = null;
        _param1 = null;
        _param2 = null;
        _param3 = null;

        // Fields are indexed directly, so a line with fewer fields than its kind needs throws
        // IndexOutOfRangeException; extra fields are ignored.
        var splits = line.Split('\t');
        if ("dialog".Equals(splits[0]))
        {
            _type = Type.Dialog;
            _param1 = splits[1];
        }
        else if ("hidden_objects".Equals(splits[0]))
        {
            _type = Type.HiddenObjects;
            _param1 = splits[1];
            _param2 = splits[2];
        }
        else if ("investigate".Equals(splits[0]))
        {
            _type = Type.Investigate;
            _param1 = splits[1];
        }
        else if ("clean_minigame".Equals(splits[0]))
        {
            _type = Type.CleanMinigame;
            _param1 = splits[1];
            _param2 = splits[2];
            _param3 = splits[3];
        }
        else if ("find_minigame".Equals(splits[0]))
        {
            _type = Type.FindMinigame;
            _param1 = splits[1];
            _param2 = splits[2];
            _param3 = splits[3];
        }
        else if ("puzzle_minigame".Equals(splits[0]))
        {
            _type = Type.PuzzleMinigame;
            _param1 = splits[1];
            // puzzle_minigame takes two parameters and stores the second in param3, leaving param2
            // null.
            _param3 = splits[2];
        }
        else if ("interrogate".Equals(splits[0]))
        {
            _type = Type.Interrogate;
            _param1 = splits[1];
            _param2 = splits[2];
            // The fourth field is optional here; without it param3 stays null.
            if (splits.Length > 3)
            {
                _param3 = splits[3];
            }
        }
        else if ("indicate_culprit".Equals(splits[0]))
        {
            _type = Type.IndicateCulprit;
            _param1 = splits[1];
            _param2 = splits[2];
        }
        else if ("add_character".Equals(splits[0]))
        {
            _type = Type.AddCharacter;
            _param1 = splits[1];
        }
        else if ("add_item".Equals(splits[0]))
        {
            _type = Type.AddItem;
            _param1 = splits[1];
            _param2 = splits[2];
            // A missing fourth field becomes "0", e.g. "add_item\ta\tb" yields param3 "0".
            _param3 = splits.Length > 3 ? splits[3] : "0";
        }
        else if ("show_moral".Equals(splits[0]))
        {
            _type = Type.ShowMoral;
            _param1 = splits[1];
        }
        else
        {
            // The type must be set before the message formats this through ToString; the message
            // therefore shows HiddenObjects, the default.
            _type = default(Type);
            throw new Exception("Invalid " + this + " in line: " + splits[0] + " (line: " + line + ")");
        }
    }

    private SCAction(Type type, string p1, string p2, string p3, Action callback)
    {
        _type = type;
        _param1 = p1;
        _param2 = p2;
        _param3 = p3;

        _callback = callback;
    }

    public override string ToString()
    {
        return string.Format("[SCAction '{0}': ({1}, {2})]", _type, _param1, _param2);
    }

    /// <summary>
    /// The copy keeps type and parameters and still equals the original, since callbacks are not
    /// compared.
    /// </summary>
    public SCAction SetCallback(Action callback)
    {
        return new SCAction(type, param1, param2, param3, callback);
    }

    public static bool operator ==(SCAction action1, SCAction action2)
    {
        if (ReferenceEquals(action1, action2))
        {
            return true;
        }

        if (ReferenceEquals(action1, null))
        {
            return false;
        }
        if (ReferenceEquals(action2, null))
        {
            return false;
        }

        return action1.Equals(action2);
    }

    public static bool operator !=(SCAction action1, SCAction action2)
    {
        return !(action1 == action2);
    }
}
