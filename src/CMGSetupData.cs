/*
 * Immutable bundle of values handed to a minigame at setup: two texture resource paths, an
 * evidence sprite name and a callback for when the game ends. All four are fixed by the
 * constructor and read through properties. Equality, hashing and ToString look only at the two
 * texture paths.
 */
using System;
using System.Diagnostics.CodeAnalysis;

public struct CMGSetupData: IEquatable<CMGSetupData> {
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    private readonly String _bgTexResPath;
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    private readonly String _fgTexResPath;
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    private readonly String _evidenceSprite;
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    private readonly Action _gameEndCB;
    
    /// <summary>
    /// No argument is checked, so any of them may be null.
    /// </summary>
    public CMGSetupData(String bg, String fg, String evidenceSprite, Action onEndCallback) {
        this._bgTexResPath = bg;
        this._fgTexResPath = fg;
        this._evidenceSprite = evidenceSprite;
        this._gameEndCB = onEndCallback;
    }

    public String bg => _bgTexResPath;

    public String fg => _fgTexResPath;

    public String evidenceSprite => _evidenceSprite;

    public Action gameEndCallback => _gameEndCB;
    
    public override bool Equals(System.Object o) {
        if (o == null || o.GetType() != GetType()) {
            return false;
        }
        return this.Equals((CMGSetupData) o);
    }

    /// <summary>
    /// Two setups with the same bg and fg are equal even when their evidence sprite or end callback
    /// differ; String.Equals treats two nulls as equal.
    /// </summary>
    public bool Equals(CMGSetupData other) {
        return String.Equals(bg, other.bg) && String.Equals(fg, other.fg);
    }

    public override int GetHashCode() {
        // XOR of the two path hashes, with null counting as 0, so it agrees with Equals; swapping
        // bg and fg gives the same hash.
        return (bg != null ? bg.GetHashCode() : 0) ^ (fg != null ? fg.GetHashCode() : 0);
    }

    public override string ToString() {
        return $"[CMGSetupData: bg={(bg == null ? "null" : bg)} fg={(fg == null ? "null" : fg)}]";
    }

    public static bool operator ==(CMGSetupData data1, CMGSetupData data2) {
        if (ReferenceEquals(data1, data2)) {
            return true;
        }

        if (ReferenceEquals(data1, null)) {
            return false;
        }

        if (ReferenceEquals(data2, null)) {
            return false;
        }

        return data1.Equals(data2);
    }

    public static bool operator !=(CMGSetupData data1, CMGSetupData data2) {
        return !(data1 == data2);
    }
}
