/*
 * Stores the characters of each scenario, keyed by scenario id, and persists them in PlayerPrefs
 * as one tab-separated string of "scenarioId:serialized character" entries. Readers and writers
 * call Load on first use, and each change mutates the dictionary and calls Save, which rebuilds
 * the whole string. Characters are replaced rather than edited: interrogation and cost updates
 * remove the old entry and add a rebuilt one with the same id. Sprites are loaded from Resources
 * under a fixed folder.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;
using System.Text;

public static class SCCharacterList
{
    private static bool loaded = false;
	/// <summary>
	/// Within each list a character id should appear only once; Add keeps this by removing the
	/// older entry first.
	/// </summary>
	private static Dictionary<string, List<SCCharacter>> characterList = new Dictionary<string, List<SCCharacter>>();
	const string CHAR_LIST_KEY = "80c78129a8c0e09469f6554ca54df5bcf4717fc1";
	const string CHARACTER_IMG_SOURCE = "Scenario/Characters/";

	public static void Load() {
		string[] chars = PlayerPrefs.GetString( CHAR_LIST_KEY, string.Empty ).Split('\t');
		for ( int i = 0; i < chars.Length; i++ ) {
			if ( string.IsNullOrEmpty( chars[i] ) ) {
				continue;
			}

			// Only the pieces before the second colon are used, so scenario ids and serialized
			// characters must contain no ':' and no tab.
			string[] parts = chars[i].Split(':');
			// load is false because loaded is still false here, and Add would otherwise call Load
			// again.
			Add( parts[0], SCCharacter.Deserialize( parts[1] ), false );
		}

        loaded = true;
    }

	public static void Save() {
		Debug.Log("Saving characters...");

		StringBuilder sb = new StringBuilder();
        foreach(KeyValuePair<string, List<SCCharacter>> pair in characterList) {
			foreach( SCCharacter ch in pair.Value ) {
				sb.Append( pair.Key ).Append(":").Append( SCCharacter.Serialize( ch ) ).Append("\t");
			}
        }

		// Removes the tab appended after the last entry.
		sb.Remove(sb.Length - 1, 1);

		PlayerPrefs.SetString(CHAR_LIST_KEY, sb.ToString() );
    }

    public static SCCharacter GetCharacter(string scenarioId, string characterId)
    {
        if (!loaded)
        {
            Load();
        }

        if (!string.IsNullOrEmpty(scenarioId) && characterList.ContainsKey(scenarioId) && !string.IsNullOrEmpty(characterId))
        {
            // Yields the default SCCharacter when the scenario has no character with that id. A
            // new SCCharacter is returned when either id is empty or the scenario is unknown.
            return characterList[scenarioId].Where(ch => ch.id == characterId).FirstOrDefault();
        }
        return new SCCharacter();
    }

    public static void AddIfNotPresent(string scenarioId, SCCharacter character)
    {
        if (!loaded)
        {
            Load();
        }

        if (!characterList.ContainsKey(scenarioId))
        {
            characterList[scenarioId] = new List<SCCharacter>();
        }

        // An existing character with this id is kept unchanged, and nothing is saved.
        if (!characterList[scenarioId].Any(ch => ch.id == character.id))
        {
            characterList[scenarioId].Add(character);
            Save();

        }
    }

    public static void AddOrSetCost(string scenarioId, SCCharacter character)
    {
        if (!loaded)
        {
            Load();
        }

        if (!characterList.ContainsKey(scenarioId))
        {
            characterList[scenarioId] = new List<SCCharacter>();
        }

        if (!characterList[scenarioId].Any(ch => ch.id == character.id))
        {
            characterList[scenarioId].Add(character);
            Save();
        }
        else
        {
            // The cost update replaces the entry and is saved like an addition.
            SCCharacter prev = characterList[scenarioId].Where(ch => ch.id == character.id).First();
            // Removing and re-adding moves the entry to the end of the list, but
            // GetScenarioCharacters sorts by interrogateDialogId, so callers of that method do not
            // see this order.
            characterList[scenarioId].Remove(prev);
            characterList[scenarioId].Add(
                new SCCharacter(prev.id, prev.name, prev.interrogateDialogId, prev.isCulprit,
                prev.interrogated, character.cost, prev.wronglyAccused, prev.imagePath)
            );
            Save();
        }
    }

	public static void Add( string scenarioId, SCCharacter character, bool load = true ) {
		if ( !loaded && load ) {
            Load();
        }

		if ( !characterList.ContainsKey( scenarioId ) ) {
			characterList[scenarioId] = new List<SCCharacter>();
		}

		// The matching entry is removed so the new one replaces it, and the replacement is
		// appended at the end.
		if ( characterList[scenarioId].Any( ch => ch.id == character.id ) ) {
            int index = -1;
            for( int i = 0; i < characterList[scenarioId].Count; i++)
            {
                if (characterList[scenarioId][i].id == character.id)
                {
                    index = i;
                    break;
                }
            }
            Debug.Log("found older version of this character, removing: " + characterList[scenarioId][index]);
            if (index >= 0)
            {
                characterList[scenarioId].RemoveAt(index);
            }
		}

		characterList[scenarioId].Add ( character );
		Save();
	}

    public static List<SCCharacter> GetScenarioCharacters( string scenarioId )
    {
        if (!loaded)
        {
            Load();
        }

        if (!characterList.ContainsKey(scenarioId))
        {
            // An unknown scenario gets an empty list in memory, which is written only when a later
            // change calls Save.
            characterList[scenarioId] = new List<SCCharacter>();
        }

        // Returns a new sorted list, so a caller that changes it leaves the stored list untouched.
        return characterList[scenarioId].OrderBy(ch => ch.interrogateDialogId).ToList();
    }

	public static Sprite GetImageFor( string character ) {
        // Resources.Load returns null when no sprite exists at that path.
        return Resources.Load<Sprite>(CHARACTER_IMG_SOURCE + character);
	}

	public static Sprite GetIconFor( string character ) {
		throw new System.NotImplementedException( "Character icons removed during changes" );
	}

    public static Sprite GetImageFor(SCCharacter character)
    {
		Debug.Log(CHARACTER_IMG_SOURCE + character.imagePath);
        return Resources.Load<Sprite>(CHARACTER_IMG_SOURCE + character.imagePath);
    }

    public static Sprite GetIconFor(SCCharacter character)
    {
		throw new System.NotImplementedException( "Character icons removed during changes" );
    }

    public static void Interrogate( SCCharacter character ) {
        if ( !loaded ) {
            Load();
        }

        // Interrogate returns the updated character, which replaces the passed one under the
        // current scenario.
        SCCharacter interrogValue = character.Interrogate();
        ToastManager.Drop("interrogate." + character.id);

        // The index lookup throws KeyNotFoundException if the current scenario has no list yet.
        characterList[ScenarioController.GetCurrentScenarioId()].Remove( character );
        Add( ScenarioController.GetCurrentScenarioId(), interrogValue );
    }
}
