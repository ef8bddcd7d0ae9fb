/*
 * Reads the scenario list for the current language and tracks how far the player has unlocked it.
 * Each tab-separated line gives an id, a display name, a top location and any number of location
 * ids. Reload rebuilds the play order, the id-to-location map and each scenario's location list,
 * and passes the names to ScenarioController. The unlocked position is an index into that order,
 * cached here and stored in PlayerPrefs. Unlocking moves the index only after the rating popup's
 * callback, then loads the next scenario.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Text.RegularExpressions;
using System.Linq;

public static class ScenarioListManager {

	private const string UNLOCKED_SCENARIO_KEY = "ea58a15a0cc5993f51511c7d8e754c09f68985da";

	private static readonly Regex comment_regex = new Regex("#.*$");

	private static bool loaded = false;

	private static Dictionary<string, List<string>> scenarioList;

	private static Dictionary<string, ETopLocation> scenarioToBuildingMap;

	private static List<string> scenarioOrder;

	/// <summary>
	/// -1 marks the value as not yet read; the getter fills it from PlayerPrefs with 0 as the
	/// default, and the setter writes the new value through and saves at once.
	/// </summary>
	private static int _lastUnlockedScenario = -1;
	public static int lastUnlockedScenario
	{
		get {
			if(_lastUnlockedScenario == -1)
				_lastUnlockedScenario = PlayerPrefs.GetInt(UNLOCKED_SCENARIO_KEY, 0);

			return _lastUnlockedScenario;
		}
		set {
			PlayerPrefs.SetInt(UNLOCKED_SCENARIO_KEY, value);
			_lastUnlockedScenario = value;
			PlayerPrefs.Save();
		}
	}

	public static void Load()
	{
		if(!loaded)
		{
			// loaded is set before registering, so the listener is added once however often Load
			// runs, while Reload runs on every call.
			loaded = true;
			Settings.RegisterListener(new RefreshableImpl());
		}
		Reload();
	}

	public static void Reload()
	{
		scenarioList = new Dictionary<string, List<string> >();
		scenarioToBuildingMap = new Dictionary<string, ETopLocation>();
		scenarioOrder = new List<string>();
		var list = new Dictionary<string, string>();

		var listFile = Resources.Load<TextAsset>("Scenario/scenario_list_" + Settings.language);
		var lines = listFile.text.Split('\n');

		for (int i = 0; i < lines.Length; i++) {
			string line = comment_regex.Replace(lines[i], string.Empty).Replace("\r", string.Empty);
			if(string.IsNullOrEmpty(line)) continue;

			var parts = line.Split('\t');

			var id = parts[0];
			list[id] = parts[1];
			// Enum.Parse throws when the third column names no ETopLocation value, and a line with
			// fewer than three columns throws on indexing.
			var tl = (ETopLocation)System.Enum.Parse(typeof(ETopLocation), parts[2]);
			scenarioToBuildingMap[id] = tl;
			ScenarioListManager.scenarioList[id] = new List<string>();
			scenarioOrder.Add(id);

			// Columns from the fourth on are the location ids, so
			// "s1\tName\tHouse\tkitchen\tgarden" gives kitchen and garden.
			for(int j = 3; j < parts.Length; j++)
			{
				ScenarioListManager.scenarioList[id].Add(parts[j]);
			}
		}
		
		ScenarioController.SetNames(list);
	}

	/// <summary>
	/// Compares the top location of the newest unlocked scenario with that of the one before it.
	/// Index 0 gives false, and an index past the list counts as new. For an order a(House),
	/// b(House), c(elsewhere) at index 2, c differs from b, so the result is true.
	/// </summary>
	public static bool isNewBuilding()
	{
		if(lastUnlockedScenario == 0)
			return false;
		if(lastUnlockedScenario >= scenarioOrder.Count)
			return true;

		string last = scenarioOrder[lastUnlockedScenario - 1];
		string current = scenarioOrder[lastUnlockedScenario];

		return scenarioToBuildingMap[last] != scenarioToBuildingMap[current];
	}

	public static void UnlockNextScenario()
	{
		if(!loaded)
			Load();

		// Progress is sent with the index before the increment, which waits for the rating popup's
		// callback.
		APIClient.TrySaveProgress(lastUnlockedScenario);
		PopupController.ShowRatingPopup(UnlockContinue);
	}

	private static void UnlockContinue()
	{
		// The setter stores the new index. If it is still in range, the next scenario is loaded
		// and resumes from its own saved progress.
		lastUnlockedScenario++;

		if(lastUnlockedScenario < scenarioOrder.Count)
		{
			// load next scenario
			ScenarioController.Load(scenarioOrder[lastUnlockedScenario]);
		}
		Debug.Log("Unlocked scenario " + lastUnlockedScenario + ": " + getCurrentScenarioId());

	}

	public static bool isLocked(string id)
	{
		if(!loaded)
			Load();

		// An id counts as unlocked when it appears at or before the unlocked position; an id
		// absent from the list is locked.
		for(int i = 0; i <= lastUnlockedScenario; i++)
		{
			if(i < scenarioOrder.Count && scenarioOrder[i].Equals(id))
				return false;
		}
		return true;
	}

	public static string getCurrentScenarioId()
	{
		if(!loaded)
			Load();

		// Returns null once every scenario is unlocked.
		if(lastUnlockedScenario < scenarioOrder.Count)
			return scenarioOrder[lastUnlockedScenario];
		return null;
	}

	public static ETopLocation GetTopLocationFor(string scenarioId)
	{
		if(!loaded)
			Load();
		if(string.IsNullOrEmpty(scenarioId)) {
			return ETopLocation.NoLocation;
		}
		if(scenarioToBuildingMap.ContainsKey(scenarioId))
			return scenarioToBuildingMap[scenarioId];
		// Unknown ids fall back to House, while null or empty ids give NoLocation.
		return ETopLocation.House;
	}

	public static List<string> GetLocations(string scenarioId)
	{
		if(!loaded)
			Load();

		// A known id returns the stored list itself, so a caller's changes affect it; a null or
		// unknown id gets a new empty list.
		if(scenarioId != null && scenarioList.ContainsKey(scenarioId))
			return scenarioList[scenarioId];

		return new List<string>();
	}


	/// <summary>
	/// Registered with Settings by Load, so a settings refresh calls Reload.
	/// </summary>
	private class RefreshableImpl : IRefreshable
	{
		public void Refresh()
		{
			ScenarioListManager.Reload();
		}
	}
}
