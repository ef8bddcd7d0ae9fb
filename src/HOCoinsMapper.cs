/*
 * Converts points to coins by integer division by 1000, never going below 0.
 */
using UnityEngine;

public static class HOCoinsMapper {
	public static int map(int points) {
		return Mathf.Max(0,points / 1000);
	}
}
