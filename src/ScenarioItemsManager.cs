/*
 * Keeps the items found in each scenario and one next item per scenario. Found items are stored in
 * PlayerPrefs as one string of scenarioId:serializedItem entries joined by commas, and each Add
 * rewrites the whole string. Add (unless called with load false), GetScenarioItems, ExamineItem
 * and GetNext read the stored string on first use; next items live only in memory. ExamineItem and
 * Update replace an item of the current scenario by removing the old entry and adding the new one.
 */
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using System.Text;

public static class ScenarioItemsManager {

	private const string FOUND_ITEMS_KEY = "927e1a9466abb7ed96e53f241926bf3ac288633f";

	private static Dictionary<string, List<SCItem> > foundItems = new Dictionary<string, List<SCItem>>();

	private static Dictionary<string, SCItem> nextItem = new Dictionary<string, SCItem>();

	private static bool loaded = false;

	public static void Load()
	{
		var v = PlayerPrefs.GetString(FOUND_ITEMS_KEY, string.Empty);
		var pairs = v.Split(',');
		for(int i = 0; i < pairs.Length; i++)
		{
			var kv = pairs[i].Split(':');
			// An empty stored string splits into one empty entry, which this check skips; passing
			// false keeps Add from calling Load again while Load is still running.
			if(!string.IsNullOrEmpty(kv[0]))
				Add(kv[0], SCItemBuilder.Deserialize(kv[1]), false);
		}

		loaded = true;
	}

	public static void Save()
	{
		StringBuilder sb = new StringBuilder();
		foreach(KeyValuePair<string, List<SCItem> > pair in foundItems)
		{
			for(int i = 0; i < pair.Value.Count; i++)
			{
				sb.Append(pair.Key).Append(':').Append(SCItemBuilder.Serialize(pair.Value[i])).Append(',');
			}
		}

		sb.Remove(sb.Length - 1, 1);
		PlayerPrefs.SetString(FOUND_ITEMS_KEY, sb.ToString());
	}

	public static void Add(string scenarioId, SCItem item, bool load = true)
	{
		Debug.Log("Adding " + item + " to " + scenarioId);

		if(!loaded && load)
			Load();

		if(!foundItems.ContainsKey(scenarioId))
			foundItems[scenarioId] = new List<SCItem>();

		// Relies on SCItem's equality, so an item equal to one already listed is not added again.
		if(!foundItems[scenarioId].Contains(item))
			foundItems[scenarioId].Add(item);

		Save();
	}

	public static SCItem Get(string scenarioId, string itemId)
	{
		// Throws when the scenario has no list; returns default(SCItem) when no item has that id.
		return foundItems[scenarioId].Where(it => { return it.id == itemId; }).FirstOrDefault();
	}

	public static bool AnalyzePending(string scenarioId)
	{
		if(!foundItems.ContainsKey(scenarioId))
			return false;
		// True when any found item of the scenario is still unexamined.
		return foundItems[scenarioId].Any(it => { return it.alreadyExamined == false; });
	}

	public static void SetNext(string scenarioId, SCItem item)
	{
		nextItem[scenarioId] = item;
	}

	public static List<SCItem> GetScenarioItems(string scenarioId)
	{
		if(!loaded)
			Load();

		if(!foundItems.ContainsKey(scenarioId))
			return new List<SCItem>();

		return foundItems[scenarioId];
	}

	public static void ExamineItem(SCItem item)
	{
		if(!loaded)
			Load();
		Debug.Log("Examining item: " + item);
		var ei = item.Examine();
		// The result of Examine takes the place of the passed item in the current scenario's list,
		// and Add then saves.
		foundItems[ScenarioController.GetCurrentScenarioId()].Remove(item);
		Add(ScenarioController.GetCurrentScenarioId(), ei);
	}

	public static void Update(SCItem item)
	{
		// The stored entry is found by id, so an updated item with the same id replaces it.
		var f = Get(ScenarioController.GetCurrentScenarioId(), item.id);
		foundItems[ScenarioController.GetCurrentScenarioId()].Remove(f);
		Add(ScenarioController.GetCurrentScenarioId(), item);
	}

	public static SCItem GetNext(string scenarioId)
	{
		if(!loaded)
			Load();

		// Null, empty or unset ids give default(SCItem).
		if(!string.IsNullOrEmpty(scenarioId) && nextItem.ContainsKey(scenarioId))
			return nextItem[scenarioId];
		return default(SCItem);

	}
}
