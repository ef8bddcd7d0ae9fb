using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Grants one reward set per qualifying login, cycling through a fixed list and keeping its state
/// in PlayerPrefs.
/// </summary>
public class DailyRewardChecker : MonoBehaviour
{
    private const string PREFS_CONSTANT = "a8503953970ae292cf4f1b54b2943abb65153a61";
    private static DailyRewardChecker _instance;

    private static List<Reward[]> rewardList;

    /// <summary>
    /// Stored as UTC midnight of the given day, split into two ints because PlayerPrefs has no long
    /// type.
    /// </summary>
    private static DateTime lastRewardDate
    {
        set
        {
            // Dropping the time of day means the window in CheckReward counts from midnight, not
            // from the exact login moment.
            var loginDate = new DateTime(value.Year, value.Month, value.Day, 0, 0, 0, value.Kind);
            if (loginDate.Kind == DateTimeKind.Local)
                loginDate = loginDate.ToUniversalTime();

            var bytes = new LongDivider { dLong = loginDate.ToBinary() };
            PlayerPrefs.SetInt(PREFS_CONSTANT + "_H", bytes.dIntH);
            PlayerPrefs.SetInt(PREFS_CONSTANT + "_L", bytes.dIntL);
            PlayerPrefs.Save();
        }

        get
        {
            var bytes = new LongDivider();
            bytes.dIntH = PlayerPrefs.GetInt(PREFS_CONSTANT + "_H");
            bytes.dIntL = PlayerPrefs.GetInt(PREFS_CONSTANT + "_L");
            // With neither key saved both halves read 0, which gives default(DateTime);
            // CheckReward relies on that to spot a first run.
            return DateTime.FromBinary(bytes.dLong);
        }
    }

    /// <summary>
    /// Kept within 0..Count-1 on both read and write, so after the last entry the cycle starts
    /// again at 0.
    /// </summary>
    private static int lastRewardIdx
    {
        set { PlayerPrefs.SetInt(PREFS_CONSTANT + "_i", value % rewardList.Count); }
        get { return PlayerPrefs.GetInt(PREFS_CONSTANT + "_i", 0) % rewardList.Count; }
    }

    /// <summary>
    /// Five entries, so the index wraps every five rewards; the fifth set gives energy instead of
    /// money.
    /// </summary>
    static DailyRewardChecker()
    {
        rewardList = new List<Reward[]>();
        rewardList.Add(new Reward[] { new Reward(Reward.Type.Money, 1000) });
        rewardList.Add(new Reward[] { new Reward(Reward.Type.Money, 2000) });
        rewardList.Add(new Reward[] { new Reward(Reward.Type.Money, 1000), new Reward(Reward.Type.Hint) });
        rewardList.Add(new Reward[] { new Reward(Reward.Type.Money, 1000), new Reward(Reward.Type.FullCombo) });
        rewardList.Add(new Reward[] { new Reward(Reward.Type.Energy, 1) });
    }

    /// <summary>
    /// Check if we should award player for login for the day.
    /// </summary>
    public static Tuple<int, Reward[]> CheckReward()
    {
        var now = DateTimeHelper.GetUtc();
        var prev = lastRewardDate;

        // First run, or a login two days or more after the stored midnight: store today and give
        // nothing, so the next reward can only come a day later.
        if (prev == default(DateTime) || prev.AddDays(2) <= now)
        {
            prev = now;
            lastRewardDate = now;
        }

        Debug.Log("========== DAILY REWARDS CHECK ==========");
        Debug.Log(prev);
        Debug.Log(prev.AddDays(1));
        Debug.Log(now);
        Debug.Log(prev.AddDays(2));

        // Only a login between one and two days after the stored midnight pays out. Example:
        // stored midnight of day 10, a login on day 11 pays, and a login on day 12 or later pays
        // nothing and stores its own day (above).
        if (prev.AddDays(1) <= now && prev.AddDays(2) > now)
        {
            // The index is read before the increment so that the returned index and rewards belong
            // to the same entry.
            var curr = lastRewardIdx;
            lastRewardDate = now;
            lastRewardIdx++;

            return new Tuple<int, Reward[]>(curr, rewardList[curr]);
        }

        // -1 with an empty array means there is no reward today.
        return new Tuple<int, Reward[]>(-1, new Reward[0]);
    }
}
