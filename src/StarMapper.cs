/*
 * Converts accumulated points into a star rating for each top-level location, using cumulative
 * point thresholds keyed by star count from 0 upward.
 */
using System.Collections.Generic;
using System.Linq;

public static class StarMapper {
	/// <summary>
	/// Keys must run without gaps from 0, because map and pointsToStar index them by loop counter;
	/// the largest key is the maximum star count.
	/// </summary>
	private static readonly Dictionary<ETopLocation, Dictionary<int,int>> starToPointsMap = new Dictionary<ETopLocation, Dictionary<int, int>>{
		{ ETopLocation.House, new Dictionary<int, int>{
			{ 0, 000000 },
			{ 1, 200000 },
			{ 2, 410000 },
			{ 3, 630000 },
			{ 4, 930000 },
			{ 5, 1240000 },
			{ 6, 1560000 },
			{ 7, 1960000 },
			{ 8, 2370000 },
			{ 9, 2790000 },
			{ 10, 3290000 },
			{ 11, 3800000 },
			{ 12, 4320000 },
			{ 13, 4920000 },
			{ 14, 5530000 },
			{ 15, 6150000 },
		} },
		{ ETopLocation.School, new Dictionary<int, int> {
			{ 0, 0 },
			{ 1, 400000 },
			{ 2, 820000 },
			{ 3, 1260000 },
			{ 4, 1860000 },
			{ 5, 2480000 },
			{ 6, 3120000 },
			{ 7, 3920000 },
			{ 8, 4740000 },
			{ 9, 5580000 },
			{ 10, 6580000 },
			{ 11, 7600000 },
			{ 12, 8640000 },
			{ 13, 9840000 },
		} },
		{ ETopLocation.Park, new Dictionary<int, int> {
			{ 0, 000000 },
			{ 1, 600000 },
			{ 2, 1230000 },
			{ 3, 1890000 },
			{ 4, 2790000 },
			{ 5, 3720000 },
			{ 6, 4680000 },
			{ 7, 5880000 },
			{ 8, 7110000 },
			{ 9, 8370000 },
			{ 10, 9870000 },
			{ 11, 11400000 },
			{ 12, 12960000 },
		} },
	};

	/** 
     * Returns a value between 0 and maximum no. of stars
     */
	public static float map(int points, ETopLocation topLocation) {
		Dictionary<int, int> starToPoints = starToPointsMap[topLocation];
		for(int i=1; i<starToPoints.Count; i++) {
			if(points < starToPoints[i]) { // current star found
				int upperBound = starToPoints[i];
				int lowerBound = starToPoints[i-1];
				// Fractional stars, e.g. House with 300000 points: between 200000 and 410000, so
				// 1 + 100000/210000 ≈ 1.48.
				return ((float)(i-1) + ((float)(points-lowerBound))/((float)(upperBound-lowerBound)));
			}
		}
		// At or above the last threshold the result is the maximum, for example 15 for House with
		// 7000000 points.
		return getMaxStarsFor(topLocation);
	}

	public static int pointsToStar(int points, ETopLocation topLocation) {
		Dictionary<int, int> starToPoints = starToPointsMap[topLocation];
		for(int i=1; i<starToPoints.Count; i++) {
			if(points < starToPoints[i]) {
				// E.g. School with 500000 points: 820000 - 500000 = 320000.
				return starToPoints[i]-points;
			}
		}
		// Returns 0 once the last star is reached.
		return 0;
	}

	/// <summary>
	/// Looks up the location id in LocationList to find its top location.
	/// </summary>
	public static int getMaxStarsFor(string location) {
		return getMaxStarsFor(LocationList.location_to_top_location[location]);
	}

	public static int getMaxStarsFor(ETopLocation topLocation) {
		// The maximum is the largest key: 15 for House, 13 for School and 12 for Park.
		return starToPointsMap[topLocation].Keys.Max();
	}
}
