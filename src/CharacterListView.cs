/*
 * Shows the avatar of one interrogated character from the current scenario at a time. Next and
 * Prev step through the characters and wrap around at both ends. Refresh rebuilds the interrogated
 * list on every call, so the stored index is brought back into range against whatever that list
 * holds at the time.
 */
using System.Collections.Generic;
using System.Linq;
using UI = UnityEngine.UI;
using UnityEngine;

public class CharacterListView : MonoBehaviour, IRefreshable
{
    [System.Serializable]
    public class AvatarIdMapNode
    {
        public string id;
        public Sprite avatar;
    }

    public List<AvatarIdMapNode> characters;
    public UI.Image characterPlaceholder;
    public GameObject noSuspects;
    private int currentIndex;

    public void OnEnable()
    {
        // Starts from the total character count minus one, not the interrogated count, and relies
        // on Refresh to wrap it. For example, 5 characters with 3 interrogated gives 4 % 3 = 1.
        currentIndex = SCCharacterList.GetScenarioCharacters(ScenarioListManager.getCurrentScenarioId()).Count- 1;
        Refresh();
    }

    public void Refresh()
    {
        List<SCCharacter> chList = SCCharacterList.GetScenarioCharacters(ScenarioListManager.getCurrentScenarioId()).Where(ch => ch.interrogated).ToList();

        if (noSuspects != null)
        {
            noSuspects.SetActive(chList.Count == 0);
        }

        if (chList.Count == 0)
        {
            characterPlaceholder.color = Color.clear;
            return;
        }
        
        characterPlaceholder.color = Color.white;

        // Wraps the index in both directions: with 3 interrogated characters, 3 becomes 0 here and
        // -1 becomes 2 below.
        if (currentIndex >= chList.Count)
        {
            currentIndex %= chList.Count;
        }

        if (currentIndex < 0)
        {
            currentIndex = chList.Count + currentIndex;
        }

        // Yields null when no entry in characters has a matching id.
        characterPlaceholder.sprite = characters.Where(ch => ch.id == chList[currentIndex].id).Select(ch => ch.avatar).FirstOrDefault();
    }

    public void Next()
    {
        currentIndex++;
        Refresh();
    }

    public void Prev()
    {
        currentIndex--;
        Refresh();
    }
}
