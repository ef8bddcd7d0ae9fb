/*
 * Maps a player level to the energy cap: 10 at levels 0 to 4, rising by one every five levels to
 * 20 at level 50.
 */
using System.Collections.Generic;

public static class EnergyMapper
{
    private static readonly Dictionary<int, int> levelToMaxEnergyMap = new Dictionary<int, int>()
    {
        {0, 10},
        {1, 10},
        {2, 10},
        {3, 10},
        {4, 10},
        {5, 11},
        {6, 11},
        {7, 11},
        {8, 11},
        {9, 11},
        {10, 12},
        {11, 12},
        {12, 12},
        {13, 12},
        {14, 12},
        {15, 13},
        {16, 13},
        {17, 13},
        {18, 13},
        {19, 13},
        {20, 14},
        {21, 14},
        {22, 14},
        {23, 14},
        {24, 14},
        {25, 15},
        {26, 15},
        {27, 15},
        {28, 15},
        {29, 15},
        {30, 16},
        {31, 16},
        {32, 16},
        {33, 16},
        {34, 16},
        {35, 17},
        {36, 17},
        {37, 17},
        {38, 17},
        {39, 17},
        {40, 18},
        {41, 18},
        {42, 18},
        {43, 18},
        {44, 18},
        {45, 19},
        {46, 19},
        {47, 19},
        {48, 19},
        {49, 19},
        {50, 20}
    };

    public static int map(int level)
    {
        // Negative levels give a cap of 0, and every level from 50 up uses the level-50 value of
        // 20; level 12, for example, gives 12.
        if (level < 0)
        {
            return 0;
        }

        if (level < 50)
        {
            return levelToMaxEnergyMap[level];
        }

        return levelToMaxEnergyMap[50];
    }
}
