/*
 * Immutable record of a round's outcome: score, penalty, elapsed time and item ids. Equality
 * ignores time and compares itemIds by array reference, so results holding different arrays are
 * unequal even with the same ids.
 */
using UnityEngine;
using System.Collections;

public struct HOResult : System.IEquatable<HOResult> {

	public readonly int score;
	public readonly int penalty;
	public readonly float time;
	public readonly string[] itemIds;

	/// <summary>
	/// With params, callers can list ids inline, and the resulting array is stored as given.
	/// </summary>
	public HOResult(int score, int penalty, float time, params string[] itemIds){
		this.score = score;
		this.penalty = penalty;
		this.time = time;
		this.itemIds = itemIds;
	}

	// For Hashtable

	public override bool Equals (object o)
	{
		if (o == null || o.GetType () != this.GetType ()) {
			return false;
		}
		return this.Equals ((HOResult)o);
	}

	public bool Equals(HOResult other){
		return other.score == this.score && this.penalty == other.penalty && this.itemIds == other.itemIds;
	}

	public override int GetHashCode ()
	{
		// Score fills the upper bits and penalty the lower ones, so score 3 with penalty 2 gives
		// 196610. Time and itemIds are left out, so equal results still hash alike.
		return (this.score << 16) | this.penalty;
	}

	public override string ToString ()
	{
		System.Text.StringBuilder stringBuilder = new System.Text.StringBuilder ();
		stringBuilder.Append ("[HOResult: score=")
			.Append (this.score)
				.Append(" time: ")
				.Append(this.time)
				.Append(" penalty: ")
				.Append(this.penalty)
					.Append ("]");
		return stringBuilder.ToString ();
	}

	// For operators

	public static bool operator == (HOResult result1, HOResult result2){
		if (object.ReferenceEquals (result1, result2)) {
			return true;
		}
		if (object.ReferenceEquals (result1, null)) {
			return false;
		}
		if (object.ReferenceEquals (result2, null)) {
			return false;
		}
		return result1.Equals(result2);
	}

	public static bool operator != (HOResult result1, HOResult result2){
		return !(result1 == result2);
	}
}
