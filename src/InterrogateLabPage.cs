/*
 * Runs a lab page that lists the current scenario's suspects and lets the player interrogate or
 * accuse them. Static state (selected character, culprit and accusation energy cost, evidence
 * sprites, refresh delegate) is set by other code, and SetCharacter uses the delegate to rebuild
 * any enabled page. Each enable or refresh destroys the suspect entries and creates one
 * SuspectView per scenario character. Interrogation charges stars unless the character was already
 * interrogated, then opens a dialog in an additively loaded "Dialog" scene. Accusation charges
 * energy and either progresses the scenario or records a wrong accusation.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using MIVEFEN.F260.Dialog;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;

public sealed class InterrogateLabPage : MonoBehaviour, IRefreshable
{
	private static SCCharacter selectedCharacter;
	/// <summary>
	/// Each enabled page adds its RefreshView in OnEnable and removes it in OnDisable, so
	/// SetCharacter rebuilds only live pages.
	/// </summary>
	private static Action refresh;
	private static Sprite[] relevantEvidence;

	public GameObject suspectPrefab;
	public Transform suspectListAnchor;
	public GameObject tryAgainImage;
	public ItemsView itemsView;
	public GameObject noSuspects;
	public GameObject toast;

	/// <summary>
	/// Holds the toast's state at enable so OnDisable can restore it after the page hid it.
	/// </summary>
	bool toastWasActive;

	#region Accuse

	static string culprit;
	public static int indicateCost;

	public static void SetCulprit(string characterId, int cost = 0)
	{
		culprit = characterId;
		indicateCost = cost;
	}

	public static string GetCulprit()
	{
		return culprit;
	}

	public void Indicate(SCCharacter character)
	{
		string scenarioId = ScenarioController.GetCurrentScenarioId();
		SCCharacter fromScenario = SCCharacterList.GetCharacter(scenarioId, character.id);
		// Energy is spent before the culprit check, so a wrong accusation also costs indicateCost.
		if (Player.energyController.TryUseEnergy(indicateCost))
		{
			if (fromScenario.id == culprit)
			{
				ToastManager.Drop("indicate_culprit." + fromScenario.id);
				AudioManager.instance.PlayCulpritCorrect();
				ScenarioController.Progress();
			}
			else
			{
				// The character returned by WronglyAccused is written back to the scenario list,
				// and the view is then rebuilt from that list.
				var accused = fromScenario.WronglyAccused();
				SCCharacterList.Add(ScenarioController.GetCurrentScenarioId(), accused, true);
				PopupController.ShowMinigameTryAgainPopup();
				// Hides tryAgainImage after three seconds; OnDisable stops this coroutine and
				// hides the image itself.
				StartCoroutine(hideTryAgain());
				RefreshView();
			}
			return;
		}
		
		PopupController.ShowNotEnoughEnergyPopup();
	}

	IEnumerator hideTryAgain()
	{
		yield return new WaitForSeconds(3);
		tryAgainImage.SetActive(false);
	}
	#endregion

	public static void SetCharacter(SCCharacter character)
	{
		// A default value only clears the selection; any other character is first registered
		// through AddOrSetCost.
		if (character != default(SCCharacter))
			SCCharacterList.AddOrSetCost(ScenarioController.GetCurrentScenarioId(), character);
		selectedCharacter = character;

		if (refresh != null)
			refresh();
	}

	public static void SetEvidence(params string[] evidenceIds)
	{
		// Null and empty ids are dropped, so SetEvidence("a", "", null) yields one sprite; each
		// call replaces the previous array.
		string[] relevantEvidenceIds = evidenceIds.Where(eid => !string.IsNullOrEmpty(eid)).ToArray();
		relevantEvidence = new Sprite[relevantEvidenceIds.Length];
		
		for (int i = 0; i < relevantEvidenceIds.Length; i++)
		{
			SCItem item = ScenarioItemsManager.Get(ScenarioController.GetCurrentScenarioId(), relevantEvidenceIds[i]);
			relevantEvidence[i] = SCItemBuilder.GetImageFor(item);
		}
	}

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Close()
	{
		gameObject.SetActive(false);
	}

	void OnEnable()
	{
		refresh += RefreshView;

		AnalyticsManager.instance.ga.LogScreen("Lab/Suspects");
        RefreshView();

		toastWasActive = toast.activeSelf;
		toast.SetActive(false);
	}

	public void Refresh()
	{
		RefreshView();
	}

	void RefreshView()
	{
		List<GameObject> suspects = new List<GameObject>();
		
		// Children are copied to a list and then destroyed; Unity's Destroy takes effect later in
		// the frame.
		for (int i = 0; i < suspectListAnchor.childCount; i++) suspects.Add(suspectListAnchor.GetChild(i).gameObject);
		suspects.ForEach(g => Destroy(g));
		
		string currentScenarioId = ScenarioController.GetCurrentScenarioId();

		var suspectList = SCCharacterList.GetScenarioCharacters(currentScenarioId);
		noSuspects.SetActive(suspectList.Count == 0);
		
		for (int i = 0; i < suspectList.Count; i++)
		{
			GameObject suspect = Instantiate(suspectPrefab);
			// Instantiate puts the object in the active scene, so it is moved into this page's
			// scene.
			SceneManager.MoveGameObjectToScene(suspect, gameObject.scene);
			
			suspect.transform.SetParent(suspectListAnchor);
			suspect.transform.localScale = Vector3.one;
            suspect.transform.localPosition = Vector3.zero;
			
			SuspectView suspectView = suspect.GetComponent<SuspectView>();
			suspectView.Setup(suspectList[i], this);
		}

		itemsView.Refresh();
	}
	
	void OnDisable()
	{
		refresh -= RefreshView;
		StopAllCoroutines();

		tryAgainImage.SetActive(false);

		toast.SetActive(toastWasActive);
	}
	
	public void Interrogate(SCCharacter character)
	{
		SCCharacter fromScenario = SCCharacterList.GetCharacter(ScenarioController.GetCurrentScenarioId(), character.id);
		// Stars are charged from the passed character's cost, while the interrogated flag comes
		// from the scenario copy; the achievement advances only on a first interrogation.
		if (fromScenario.interrogated || Player.TryUseStars(character.cost))
		{
			if (!fromScenario.interrogated)
				Achievements.TryAdvance(Achievement.Type.InterrogatedPeople, 1);

			SCCharacterList.Interrogate(fromScenario);
			RefreshView();
            // Uses the sprites from the last SetEvidence call, or null if it was never called.
            StartDialog(fromScenario, relevantEvidence);
            ScenarioController.Interrogated(fromScenario);
        }
		else
		{
			PopupController.ShowNotEnoughStarsPopup();
		}
	}

	void StartDialog(SCCharacter character, params Sprite[] items)
	{
        PersistentAnchor.StartCoroutineOnAnchor(StartDialogC(character, items));
    }

	IEnumerator StartDialogC(SCCharacter character, params Sprite[] items)
	{
		// When the scene has to be loaded, two frames pass before the "dialog" view is looked up.
		if (!SceneManager.GetSceneByName("Dialog").isLoaded)
		{
			SceneManager.LoadScene("Dialog", LoadSceneMode.Additive);
			yield return null;
			yield return null;
		}

		DialogView dv = DialogView.existingDialogViews["dialog"];
		IDialog d = DialogStarter.Create(character.interrogateDialogId);

		if (dv is DialogViewWithItems && d is IItemContainer)
		{
			DialogViewWithItems dvi = dv as DialogViewWithItems;
			dvi.SetItems((d as IItemContainer).GetItems().Select(scit=> SCItemBuilder.GetImageFor(scit)).ToList());
		}
        
        DialogController.instance.AttachView(dv);
		// When the dialog ends, the scene is unloaded; the scenario steps only if this character
		// is still the selected one at that moment.
		DialogController.instance.SetCallback(() =>
		{
			SceneManager.UnloadScene("Dialog");
			Resources.UnloadUnusedAssets();
			
			if (character == selectedCharacter)
				ScenarioController.Step();
		});

		DialogController.instance.StartDialog(d);
	}
}
