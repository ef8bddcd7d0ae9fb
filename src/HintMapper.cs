/*
 * Maps a player level to a hint count: 1 at levels 0 to 4, one more every five levels, up to 11 at
 * level 50.
 */
using System.Collections.Generic;

public static class HintMapper
{
    static Dictionary<int, int> hints_map = new Dictionary<int, int>
    {
        {0, 1 },
        {1, 1 },
        {2, 1 },
        {3, 1 },
        {4, 1 },
        {5, 2 },
        {6, 2 },
        {7, 2 },
        {8, 2 },
        {9, 2 },
        {10, 3 },
        {11, 3 },
        {12, 3 },
        {13, 3 },
        {14, 3 },
        {15, 4 },
        {16, 4 },
        {17, 4 },
        {18, 4 },
        {19, 4 },
        {20, 5 },
        {21, 5 },
        {22, 5 },
        {23, 5 },
        {24, 5 },
        {25, 6 },
        {26, 6 },
        {27, 6 },
        {28, 6 },
        {29, 6 },
        {30, 7 },
        {31, 7 },
        {32, 7 },
        {33, 7 },
        {34, 7 },
        {35, 8 },
        {36, 8 },
        {37, 8 },
        {38, 8 },
        {39, 8 },
        {40, 9 },
        {41, 9 },
        {42, 9 },
        {43, 9 },
        {44, 9 },
        {45, 10},
        {46, 10},
        {47, 10},
        {48, 10},
        {49, 10},
        {50, 11},
    };

    public static int map(int level)
    {
        // Levels 0 to 50 are looked up directly, negative levels give 0 and any level above 50
        // reuses 11. Example: level 12 gives 3.
        if (hints_map.ContainsKey(level))
        {
            return hints_map[level];
        }

        if (level < 0)
        {
            return 0;
        }

        return hints_map[50];
    }
}
