/*
 * Tracks one tier of an achievement type: a required value, a progress counter capped at that
 * value, its rewards and whether they were claimed. The constructor seeds progress and claimed
 * state from per-tier PlayerPrefs keys, and the setters let the collection overwrite them after
 * loading.
 */
using UnityEngine;

public class Achievement {
	
	private Type _type;
	private int _tier;
	private int _requiredValue;
	private int _currentValue;
	
	private Reward[] _rewards;
	
	private bool _claimed;

	public enum Type {
		FoundItems,
		EarnedCoins,
		InvestigatedItems,
		EarnedStars,
		InterrogatedPeople
	}
	
	public Achievement(Type type, int tier, int requiredValue, params Reward[] rewards)
	{
		_type = type;
		_tier = tier;
		_requiredValue = requiredValue;
		_rewards = rewards;
		
		_currentValue = PlayerPrefs.GetInt("ac" + (int)type + "." + tier, 0);
		_claimed = PlayerPrefs.GetInt("acc" + (int)type + "." + tier, 0) == 1;
	}
	
	public Type type { get { return _type; } }
	public int tier { get { return _tier; } }
	
	public int requiredValue { get { return _requiredValue; }}
	public int currentValue { get { return _currentValue; }}
	public Reward[] rewards {get { return _rewards; }}
	
	public void SetCVal(int v)
	{
		_currentValue = v;
	}

	public void SetClaimed(bool cl)
	{
		_claimed = cl;
	}
	
	public bool isCompleted()
	{
		return currentValue >= requiredValue;
	}
	
	public bool isClaimed()
	{
		return _claimed;
	}
	
	public float getProgress()
	{
		return Mathf.Clamp01(((float)currentValue) / requiredValue);
	}
	
	/// <summary>
	/// Returns what is left over for the next tier. For example, with required 25, current 20 and
	/// amount 10, newVal is 30, current becomes 25 and 5 is returned. A tier that falls short
	/// returns a negative gap, and a completed tier passes the amount through unchanged.
	/// </summary>
	public int Advance (int amount)
	{
		if (_currentValue >= _requiredValue) {
			return amount;
		}
		Debug.Log("[Achievement] Advancing achievement " + type + " [" + tier + "] by " + amount + ". New current value: " + _currentValue + " (required: " + _requiredValue + ")");
		int newVal = _currentValue + amount;
		_currentValue = Mathf.Min(newVal, _requiredValue);
		return newVal - _requiredValue;
	}
}
