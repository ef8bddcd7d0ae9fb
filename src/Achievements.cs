/*
 * Holds the fixed tier tables for each achievement type, restores and saves their progress, and is
 * the entry point for advancing, claiming and counting achievements. The static constructor builds
 * the tables in tier order and then calls Load, which overwrites each tier's values from one
 * PlayerPrefs string. TryAdvance and TryClaim change the tiers, then always Save and raise
 * refreshEvent so subscribed views redraw. Because Load finds a tier at index tier minus one, each
 * list must stay ordered with tiers numbered 1, 2, 3 and so on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

public static class Achievements {
	
	private const string ACHIEVS_KEY = "0d3e28c7b470f4cfee73ef4aa82ab2b01611e8eb";
	/// <summary>
	/// One list per type, tier 1 first. The methods index it without a key check, so each of the
	/// five types needs an entry.
	/// </summary>
	private static Dictionary<Achievement.Type, List<Achievement>> achievements;

	/// <summary>
	/// Raised by Refresh after every advance or claim. Subscribers must remove themselves, since
	/// the static event holds references to them.
	/// </summary>
	public static event System.Action refreshEvent;
	
	static Achievements ()
	{
		// Table sizes are 17 found-items tiers, 19 coin tiers, 8 investigated, 8 star and 12
		// interrogation tiers. Each tier's requiredValue counts only what overflows from the tier
		// below; see TryAdvance.
		achievements = new Dictionary<Achievement.Type, List<Achievement>>();
		achievements[Achievement.Type.FoundItems] = new List<Achievement>();
		achievements[Achievement.Type.FoundItems].Add(new Achievement(Achievement.Type.FoundItems, 1, 25, new Reward(Reward.Type.Money, 100)));
		achievements[Achievement.Type.FoundItems].Add(new Achievement(Achievement.Type.FoundItems, 2, 50, new Reward(Reward.Type.Money, 100)));
		achievements[Achievement.Type.FoundItems].Add(new Achievement(Achievement.Type.FoundItems, 3, 75, new Reward(Reward.Type.Money, 100)));
		achievements[Achievement.Type.FoundItems].Add(new Achievement(Achievement.Type.FoundItems, 4, 100, new Reward(Reward.Type.Money, 250), new Reward(Reward.Type.Energy, 1)));
		achievements[Achievement.Type.FoundItems].Add(new Achievement(Achievement.Type.FoundItems, 5, 150, new Reward(Reward.Type.Money, 250)));
		achievements[Achievement.Type.FoundItems].Add(new Achievement(Achievement.Type.FoundItems, 6, 200, new Reward(Reward.Type.Money, 250)));
		achievements[Achievement.Type.FoundItems].Add(new Achievement(Achievement.Type.FoundItems, 7, 250, new Reward(Reward.Type.Money, 250)));
		achievements[Achievement.Type.FoundItems].Add(new Achievement(Achievement.Type.FoundItems, 8, 300, new Reward(Reward.Type.Money, 250), new Reward(Reward.Type.Avatar, 13)));
		achievements[Achievement.Type.FoundItems].Add(new Achievement(Achievement.Type.FoundItems, 9, 350, new Reward(Reward.Type.Money, 250)));
		achievements[Achievement.Type.FoundItems].Add(new Achievement(Achievement.Type.FoundItems, 10, 400, new Reward(Reward.Type.Money, 250)));
		achievements[Achievement.Type.FoundItems].Add(new Achievement(Achievement.Type.FoundItems, 11, 450, new Reward(Reward.Type.Money, 250)));
		achievements[Achievement.Type.FoundItems].Add(new Achievement(Achievement.Type.FoundItems, 12, 500, new Reward(Reward.Type.Money, 250), new Reward(Reward.Type.Energy, 1)));
		achievements[Achievement.Type.FoundItems].Add(new Achievement(Achievement.Type.FoundItems, 13, 600, new Reward(Reward.Type.Money, 500)));
		achievements[Achievement.Type.FoundItems].Add(new Achievement(Achievement.Type.FoundItems, 14, 700, new Reward(Reward.Type.Money, 500)));
		achievements[Achievement.Type.FoundItems].Add(new Achievement(Achievement.Type.FoundItems, 15, 800, new Reward(Reward.Type.Money, 500), new Reward(Reward.Type.Avatar, 11)));
		achievements[Achievement.Type.FoundItems].Add(new Achievement(Achievement.Type.FoundItems, 16, 900, new Reward(Reward.Type.Money, 500)));
		achievements[Achievement.Type.FoundItems].Add(new Achievement(Achievement.Type.FoundItems, 17, 1000, new Reward(Reward.Type.Money, 500), new Reward(Reward.Type.Energy, 1)));

		achievements[Achievement.Type.EarnedCoins] = new List<Achievement>();
		achievements[Achievement.Type.EarnedCoins].Add(new Achievement(Achievement.Type.EarnedCoins, 1, 1000, new Reward(Reward.Type.Money, 50)));
		achievements[Achievement.Type.EarnedCoins].Add(new Achievement(Achievement.Type.EarnedCoins, 2, 2000, new Reward(Reward.Type.Money, 50)));
		achievements[Achievement.Type.EarnedCoins].Add(new Achievement(Achievement.Type.EarnedCoins, 3, 3000, new Reward(Reward.Type.Money, 50)));
		achievements[Achievement.Type.EarnedCoins].Add(new Achievement(Achievement.Type.EarnedCoins, 4, 4000, new Reward(Reward.Type.Money, 50)));
		achievements[Achievement.Type.EarnedCoins].Add(new Achievement(Achievement.Type.EarnedCoins, 5, 5000, new Reward(Reward.Type.Money, 50)));
		achievements[Achievement.Type.EarnedCoins].Add(new Achievement(Achievement.Type.EarnedCoins, 6, 10000, new Reward(Reward.Type.Money, 100), new Reward(Reward.Type.Energy, 1)));
		achievements[Achievement.Type.EarnedCoins].Add(new Achievement(Achievement.Type.EarnedCoins, 7, 15000, new Reward(Reward.Type.Money, 100)));
		achievements[Achievement.Type.EarnedCoins].Add(new Achievement(Achievement.Type.EarnedCoins, 8, 20000, new Reward(Reward.Type.Money, 100)));
		achievements[Achievement.Type.EarnedCoins].Add(new Achievement(Achievement.Type.EarnedCoins, 9, 25000, new Reward(Reward.Type.Money, 100)));
		achievements[Achievement.Type.EarnedCoins].Add(new Achievement(Achievement.Type.EarnedCoins, 10, 30000, new Reward(Reward.Type.Money, 100), new Reward(Reward.Type.Avatar, 15)));
		achievements[Achievement.Type.EarnedCoins].Add(new Achievement(Achievement.Type.EarnedCoins, 11, 35000, new Reward(Reward.Type.Money, 100)));
		achievements[Achievement.Type.EarnedCoins].Add(new Achievement(Achievement.Type.EarnedCoins, 12, 40000, new Reward(Reward.Type.Money, 100)));
		achievements[Achievement.Type.EarnedCoins].Add(new Achievement(Achievement.Type.EarnedCoins, 13, 45000, new Reward(Reward.Type.Money, 100)));
		achievements[Achievement.Type.EarnedCoins].Add(new Achievement(Achievement.Type.EarnedCoins, 14, 50000, new Reward(Reward.Type.Money, 100)));
		achievements[Achievement.Type.EarnedCoins].Add(new Achievement(Achievement.Type.EarnedCoins, 15, 60000, new Reward(Reward.Type.Money, 150), new Reward(Reward.Type.Energy, 1)));
		achievements[Achievement.Type.EarnedCoins].Add(new Achievement(Achievement.Type.EarnedCoins, 16, 70000, new Reward(Reward.Type.Money, 150)));
		achievements[Achievement.Type.EarnedCoins].Add(new Achievement(Achievement.Type.EarnedCoins, 17, 80000, new Reward(Reward.Type.Money, 150), new Reward(Reward.Type.Avatar, 18)));
		achievements[Achievement.Type.EarnedCoins].Add(new Achievement(Achievement.Type.EarnedCoins, 18, 90000, new Reward(Reward.Type.Money, 150)));
		achievements[Achievement.Type.EarnedCoins].Add(new Achievement(Achievement.Type.EarnedCoins, 19, 100000, new Reward(Reward.Type.Money, 100)));

		achievements[Achievement.Type.InvestigatedItems] = new List<Achievement>();
		achievements[Achievement.Type.InvestigatedItems].Add(new Achievement(Achievement.Type.InvestigatedItems, 1, 25, new Reward(Reward.Type.Money, 50)));
		achievements[Achievement.Type.InvestigatedItems].Add(new Achievement(Achievement.Type.InvestigatedItems, 2, 50, new Reward(Reward.Type.Money, 50), new Reward(Reward.Type.Avatar, 16)));
		achievements[Achievement.Type.InvestigatedItems].Add(new Achievement(Achievement.Type.InvestigatedItems, 3, 75, new Reward(Reward.Type.Money, 50)));
		achievements[Achievement.Type.InvestigatedItems].Add(new Achievement(Achievement.Type.InvestigatedItems, 4, 100, new Reward(Reward.Type.Money, 100)));
		achievements[Achievement.Type.InvestigatedItems].Add(new Achievement(Achievement.Type.InvestigatedItems, 5, 125, new Reward(Reward.Type.Money, 100)));
		achievements[Achievement.Type.InvestigatedItems].Add(new Achievement(Achievement.Type.InvestigatedItems, 6, 150, new Reward(Reward.Type.Money, 100), new Reward(Reward.Type.Avatar, 2)));
		achievements[Achievement.Type.InvestigatedItems].Add(new Achievement(Achievement.Type.InvestigatedItems, 7, 175, new Reward(Reward.Type.Money, 100)));
		achievements[Achievement.Type.InvestigatedItems].Add(new Achievement(Achievement.Type.InvestigatedItems, 8, 200, new Reward(Reward.Type.Money, 200)));

		achievements[Achievement.Type.EarnedStars] = new List<Achievement>();
		achievements[Achievement.Type.EarnedStars].Add(new Achievement(Achievement.Type.EarnedStars, 1, 25, new Reward(Reward.Type.Money, 50)));
		achievements[Achievement.Type.EarnedStars].Add(new Achievement(Achievement.Type.EarnedStars, 2, 50, new Reward(Reward.Type.Money, 50), new Reward(Reward.Type.Avatar, 20)));
		achievements[Achievement.Type.EarnedStars].Add(new Achievement(Achievement.Type.EarnedStars, 3, 75, new Reward(Reward.Type.Money, 50)));
		achievements[Achievement.Type.EarnedStars].Add(new Achievement(Achievement.Type.EarnedStars, 4, 100, new Reward(Reward.Type.Money, 100), new Reward(Reward.Type.Energy, 1)));
		achievements[Achievement.Type.EarnedStars].Add(new Achievement(Achievement.Type.EarnedStars, 5, 125, new Reward(Reward.Type.Money, 100)));
		achievements[Achievement.Type.EarnedStars].Add(new Achievement(Achievement.Type.EarnedStars, 6, 150, new Reward(Reward.Type.Money, 100), new Reward(Reward.Type.Avatar, 17)));
		achievements[Achievement.Type.EarnedStars].Add(new Achievement(Achievement.Type.EarnedStars, 7, 175, new Reward(Reward.Type.Money, 100)));
		achievements[Achievement.Type.EarnedStars].Add(new Achievement(Achievement.Type.EarnedStars, 8, 200, new Reward(Reward.Type.Money, 200), new Reward(Reward.Type.Energy, 1)));

		achievements[Achievement.Type.InterrogatedPeople] = new List<Achievement>();
		achievements[Achievement.Type.InterrogatedPeople].Add(new Achievement(Achievement.Type.InterrogatedPeople, 1, 25, new Reward(Reward.Type.Money, 50)));
		achievements[Achievement.Type.InterrogatedPeople].Add(new Achievement(Achievement.Type.InterrogatedPeople, 2, 50, new Reward(Reward.Type.Money, 50)));
		achievements[Achievement.Type.InterrogatedPeople].Add(new Achievement(Achievement.Type.InterrogatedPeople, 3, 75, new Reward(Reward.Type.Money, 50)));
		achievements[Achievement.Type.InterrogatedPeople].Add(new Achievement(Achievement.Type.InterrogatedPeople, 4, 100, new Reward(Reward.Type.Money, 100)));
		achievements[Achievement.Type.InterrogatedPeople].Add(new Achievement(Achievement.Type.InterrogatedPeople, 5, 125, new Reward(Reward.Type.Money, 100)));
		achievements[Achievement.Type.InterrogatedPeople].Add(new Achievement(Achievement.Type.InterrogatedPeople, 6, 150, new Reward(Reward.Type.Money, 100)));
		achievements[Achievement.Type.InterrogatedPeople].Add(new Achievement(Achievement.Type.InterrogatedPeople, 7, 175, new Reward(Reward.Type.Money, 100)));
		achievements[Achievement.Type.InterrogatedPeople].Add(new Achievement(Achievement.Type.InterrogatedPeople, 8, 200, new Reward(Reward.Type.Money, 200)));
		achievements[Achievement.Type.InterrogatedPeople].Add(new Achievement(Achievement.Type.InterrogatedPeople, 9, 225, new Reward(Reward.Type.Money, 200)));
		achievements[Achievement.Type.InterrogatedPeople].Add(new Achievement(Achievement.Type.InterrogatedPeople, 10, 250, new Reward(Reward.Type.Money, 200)));
		achievements[Achievement.Type.InterrogatedPeople].Add(new Achievement(Achievement.Type.InterrogatedPeople, 11, 275, new Reward(Reward.Type.Money, 200)));
		achievements[Achievement.Type.InterrogatedPeople].Add(new Achievement(Achievement.Type.InterrogatedPeople, 12, 300, new Reward(Reward.Type.Money, 300)));

		// Must follow the table setup: Load looks tiers up in these lists and overrides what each
		// Achievement constructor read from its own keys.
		Load();
	}
	
	public static void Load()
	{
		// Format, as written by Save, is 'Type:tier:value:claimed;' per tier, e.g.
		// 'FoundItems:2:13:0;'.
		string data = PlayerPrefs.GetString(ACHIEVS_KEY, string.Empty);
		Debug.Log("[Achievements] Loading achievements: " + data);
		if (!string.IsNullOrEmpty(data)) {
			string[] tokens = data.Split(new char[]{';'});
			for (int i = 0; i < tokens.Length; i++) {
				// The trailing ';' leaves an empty last token, which is skipped here.
				if (string.IsNullOrEmpty(tokens[i])) {
					continue;
				}
				string[] subtokens = tokens[i].Split(new char[]{':'});
				// Type is matched by enum name and tier by position tier - 1. An unknown name, a
				// tier out of range or too few fields throws and stops the load partway, leaving
				// earlier tokens applied.
				Achievement target = achievements[(Achievement.Type)Enum.Parse(typeof(Achievement.Type), subtokens[0])][int.Parse(subtokens[1]) - 1];
				target.SetCVal(int.Parse(subtokens[2]));
				// Only an exact "1" counts as claimed.
				target.SetClaimed(subtokens[3].Equals("1"));
			}
		}
	}
	
	public static void Save()
	{
		Debug.Log("[Achievements] Saving achievements...");
		StringBuilder sb = new StringBuilder();
		// Enum keys are appended by name, which is the form Enum.Parse in Load expects.
		foreach (KeyValuePair<Achievement.Type, List<Achievement>> kvp in achievements) {
			for (int i = 0; i < kvp.Value.Count; i++) {
				sb.Append(kvp.Key)
				  .Append(':')
				  .Append(kvp.Value[i].tier)
				  .Append(':')
				  .Append(kvp.Value[i].currentValue)
				  .Append(':')
				  .Append(kvp.Value[i].isClaimed() ? 1 : 0)
				  .Append(';');
			}
		}
		PlayerPrefs.SetString(ACHIEVS_KEY, sb.ToString());
		// Writes PlayerPrefs to disk right away rather than leaving it until the application
		// quits.
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Picks the first unclaimed tier, so a completed but unclaimed tier stays current until it is
	/// claimed. Once every tier is claimed, the last one is returned, which the popup shows as all
	/// done.
	/// </summary>
	public static Achievement GetCurrentAchievement(Achievement.Type type)
	{
		for (int i = 0; i < achievements[type].Count; i++) {
			if (!achievements[type][i].isClaimed()) {
				return achievements[type][i];
			}
		}
		return achievements[type][achievements[type].Count - 1];
	}
	
	/// <summary>
	/// Spills the amount up the tiers. With tiers of 25 and 50 both at 0, adding 30 fills tier 1
	/// and leaves 5, which goes to tier 2 (5 of 50); the -45 gap then stops the loop. So tier 2
	/// completes after 75 in total.
	/// </summary>
	public static void TryAdvance(Achievement.Type type, int addedAmount)
	{
		int amount = addedAmount;
		for (int i = 0; i < achievements[type].Count; i++) {
			amount = achievements[type][i].Advance(amount);
			// A leftover of exactly 0 also stops the loop, so the next tier is left untouched.
			if (amount <= 0) {
				break;
			}
		}
		
		// Runs even when nothing changed, e.g. when every tier of the type is already full.
		Save();
		Refresh();
	}
	
	/// <summary>
	/// Claims at most one tier per call, the lowest one that is completed and unclaimed, so several
	/// ready tiers need repeated claims.
	/// </summary>
	public static void TryClaim(Achievement.Type type)
	{
		for (int i = 0; i < achievements[type].Count; i++) {
			if (achievements[type][i].isCompleted() && !achievements[type][i].isClaimed()) {
				// Awards and then shows the same rewards array the tier was built with.
				Global.Award(achievements[type][i].rewards);
				achievements[type][i].SetClaimed(true);
				PopupController.ShowAchievRewardPopup(achievements[type][i].rewards);
				break;
			}
		}
		
		// Saves and refreshes even when no tier was claimable.
		Save();
		Refresh();
	}
	
	public static void Refresh()
	{
		if (refreshEvent != null) {
			refreshEvent();
		}
	}
	
	/// <summary>
	/// Counts types, not tiers. For example, FoundItems with two claimable tiers plus EarnedCoins
	/// with one gives 2, so the result is at most 5.
	/// </summary>
	public static int CountCompleted()
	{
		return achievements.Where(
			ac_l_kvp => ac_l_kvp.Value.Any(
				ac => ac.isCompleted() && !ac.isClaimed()
			)
		).Count();
	}
}
