/*
 * Immutable result of one minigame round: the time taken and an evidence string, held in public
 * read-only fields. Equality allows a small tolerance on time, and hashing uses evidence only.
 */
using System;
using System.Diagnostics.CodeAnalysis;

public struct MinigameResults: IEquatable<MinigameResults> {
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public readonly Single time;
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    public readonly String evidence;
    
    public MinigameResults(Single time, String evidence) {
        this.time = time;
        this.evidence = evidence;
    }
    
    public override bool Equals(System.Object other) {
        if (ReferenceEquals(this, other)) {
            return true;
        }
        if (other == null || other.GetType() != GetType()) {
            return false;
        }
        return Equals((MinigameResults) other);
    }

    public bool Equals(MinigameResults other) {
        // Times match when they differ by strictly less than 0.01 either way; for example, 2.000
        // and 2.005 match but 2.00 and 2.05 do not. Evidence must match exactly, and two nulls
        // match.
        return this.evidence == other.evidence && (this.time - other.time > -0.01 && this.time - other.time < 0.01);
    }

    public override int GetHashCode() {
        // Time is left out of the hash so that results Equals treats as equal, despite slightly
        // different times, still hash alike; null evidence hashes to 0.
        return this.evidence == null ? 0 : this.evidence.GetHashCode();
    }

    public override string ToString() {
        return $"[MinigameResult: time={time} evidence={evidence}]";
    }

    public static bool operator ==(MinigameResults r1, MinigameResults r2) {
        if (ReferenceEquals(r1, r2)) {
            return true;
        }

        if (ReferenceEquals(r1, null)) {
            return false;
        }

        if (ReferenceEquals(r2, null)) {
            return false;
        }

        return r1.Equals(r2);
    }

    public static bool operator !=(MinigameResults r1, MinigameResults r2) {
        return !(r1 == r2);
    }
}
