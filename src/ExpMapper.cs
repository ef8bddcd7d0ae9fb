/*
 * Turns total experience into a fractional level by linear interpolation between cumulative
 * thresholds, and reports how much experience remains before the next threshold. Player floors the
 * fractional result wherever it needs a whole level.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ExpMapper
{
    /// <summary>
    /// The key is the level and the value is the total exp needed to reach it.
    /// </summary>
    private static readonly Dictionary<int, int> levelToExpMap = new Dictionary<int, int>()
    {
        { 0, 0 },
        { 1, 200000 },
        { 2, 500000 },
        { 3, 900000 },
        { 4, 1400000 },
        { 5, 2000000 },
        { 6, 2700000 },
        { 7, 3500000 },
        { 8, 4400000 },
        { 9, 5400000 },
        { 10, 6500000 },
        { 11, 7700000 },
        { 12, 9000000 },
        { 13, 10400000 },
        { 14, 11900000 },
        { 15, 13500000 },
        { 16, 15200000 },
        { 17, 17000000 },
        { 18, 18900000 },
        { 19, 20900000 },
        { 20, 23000000 },
        { 21, 25200000 },
        { 22, 27500000 },
        { 23, 29900000 },
        { 24, 32400000 },
        { 25, 35000000 },
        { 26, 37700000 },
        { 27, 40500000 },
        { 28, 43400000 },
        { 29, 46400000 },
        { 30, 49500000 },
        { 31, 52700000 },
        { 32, 56000000 },
        { 33, 59400000 },
        { 34, 62900000 },
        { 35, 66500000 },
        { 36, 70200000 },
        { 37, 74000000 },
        { 38, 77900000 },
        { 39, 81900000 },
        { 40, 86000000 },
        { 41, 90200000 },
        { 42, 94500000 },
        { 43, 98900000 },
        { 44, 103400000 },
        { 45, 108000000 },
        { 46, 112700000 },
        { 47, 117500000 },
        { 48, 122400000 },
        { 49, 127400000},
        { 50, 132400000 },
     };

    public static float map(int exp)
    {
        // The first threshold above exp picks the bracket, and the i < Count guard stops a lookup
        // of key 51, which does not exist. Example: 350000 falls below 500000 at i = 2, giving 1 +
        // 150000 / 300000 = 1.5.
        for (var i = 1; i <= levelToExpMap.Count; i++)
        {
            if (i < levelToExpMap.Count && exp < levelToExpMap[i])
            {
                var prevExp = levelToExpMap[i - 1];
                return (i - 1) + (float)(exp - prevExp) / (levelToExpMap[i] - prevExp);
            }
        }
        // At or past the last threshold the result is the last level, 50.
        return levelToExpMap.Count - 1;
    }

    public static int expToNextLevel(int exp)
    {
        // Returns the gap to the first threshold above exp, so 350000 gives 150000; at or past
        // 132400000 no threshold is above it and 0 is returned.
        for (var i = 1; i < levelToExpMap.Count; i++)
        {
            if (exp < levelToExpMap[i])
            {
                return levelToExpMap[i] - exp;
            }
        }
        return 0;
    }
}
