/*
 * Builds scenario items and converts them to and from strings. The first BuildFor call reads the
 * ItemDB text resource, splitting on any line-ending form and dropping '#' comments and blank
 * lines, into a table keyed by item id. Later calls apply the requested cost and time to the
 * stored entry through SetCost and SetInvestigateTime. Serialize and Deserialize use a
 * pipe-separated string of six fields, and GetImageFor loads the sprite named after the item id.
 */
using UnityEngine;
using System.Text.RegularExpressions;
using System.Collections.Generic;


public static class SCItemBuilder
{

	private static bool itemsLoaded;

	private static Dictionary<string, SCItem> itemDB = new Dictionary<string, SCItem>();

	private static void Load()
	{
		var itemList = Resources.Load<TextAsset> ("Scenario/ItemDB");
		var lines = Regex.Split( itemList.text, "\r\n|\n\r|\n|\r" );
		for (int i = 0; i < lines.Length; i++) {
			string line = lines[i];
			
			line = Regex.Replace(line, "#.*", string.Empty);
			
			if (string.IsNullOrEmpty(line)) continue;
			
			var p = line.Split('\t');
			// Only the first three tab columns are read, as id, name and dialog id; cost and time
			// start at 0 and the item is unexamined. A later line with the same id overwrites the
			// earlier one.
			var item = new SCItem(p[0], p[1], p[2], false, 0, 0);
			itemDB[p[0]] = item;
		}
		
		itemsLoaded = true;
	}


	public static SCItem BuildFor(string itemId, int cost, int time)
	{
		if(!itemsLoaded)
			Load();

		if(itemDB.ContainsKey(itemId))
			return itemDB[itemId].SetCost(cost).SetInvestigateTime(time);

		Debug.LogWarning("Item not found for item id: " + itemId);
		return new SCItem(itemId, string.Empty, string.Empty, false, cost, time);
	}
	
	
	public static Sprite GetImageFor(SCItem item)
	{
		return Resources.Load<Sprite>("Scenario/ItemImages/" + item.id);
	}

	public static Sprite GetImageFor(string itemId)
	{
		return Resources.Load<Sprite>("Scenario/ItemImages/" + itemId);
	}

	public static SCItem Deserialize(string serializedItem)
	{
		Debug.Log("Deserializing " + serializedItem);
		var parts = serializedItem.Split('|');
		// Parts 4 and 5 are optional. A four-part string such as "a|b|c|1" gives an examined item
		// with cost and time 0, and any value other than "1" in part 3 means not examined.
		var ret = new SCItem(parts[0], parts[1], parts[2], "1".Equals(parts[3]),
		                 (parts.Length > 4) ? int.Parse(parts[4]) : 0, (parts.Length > 5) ? int.Parse(parts[5]) : 0);
		Debug.Log("Loaded " + ret);
		return ret;
	}

	public static string Serialize(SCItem item)
	{
		Debug.Log("Serializing " + item);
		return string.Format("{0}|{1}|{2}|{3}|{4}|{5}", item.id, item.name, item.dialogId, 
		                     (item.alreadyExamined) ? "1" : "0", item.cost, item.investigateTime);
	}

}
