/*
 * Debug menu actions wired to UI: starting a scenario, launching a level by name, granting
 * inventory, money or stars, clearing preferences and jumping to tester scenes. StartScenario
 * prepares scenario state, then hands a coroutine to PersistentAnchor that loads LabUI additively,
 * makes it active, opens its Scenes page, fills the location list, steps the scenario and finally
 * unloads the scene this loader lives in.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

public class DebugGameLoader : MonoBehaviour {
	public GameObject selector_buttons;
	public LoadingView loader;
	public EventSystem eventSystem;

	float t;

	IEnumerator LoadLocationViewAndContinue(Action callback) {
		string sceneNameCache = this.gameObject.scene.name;

		// Destroy takes effect at the end of the frame, so the yield lets the current EventSystem
		// go before LabUI loads.
		GameObject.Destroy(EventSystem.current.gameObject);
		yield return null;

		AsyncOperation loading = SceneManager.LoadSceneAsync("LabUI", LoadSceneMode.Additive);
		yield return loading;

		// SetActiveScene only accepts a loaded scene, so this runs after waiting on the async load
		// above.
		SceneManager.SetActiveScene(SceneManager.GetSceneByName("LabUI"));
		yield return null;

		if (LabMenu.instance != null) {
			LabMenu.instance.ShowPage (ELabPage.Scenes);
		}
		yield return null;

		if (callback != null) {
			callback.Invoke ();
		}
		yield return null;

		ScenarioController.Step ();
		SceneManager.UnloadScene(sceneNameCache);
	}

	public void StartScenario (string id) {
		ScenarioController.scenarioDisabled = false;
		GameObject.Destroy(this.eventSystem);

		selector_buttons.SetActive(false);

		ScenarioController.Load (id);

		DateTimeHelper.Init ();
		ToastManager.Init ();

		// Run on PersistentAnchor because a coroutine on this component would stop when its own
		// scene is unloaded at the end.
		PersistentAnchor.StartCoroutineOnAnchor(LoadLocationViewAndContinue (() => {
			if (LocationListView.instance != null) {
				LocationListView.instance.Setup (ScenarioListManager.GetLocations (id));
			}
		}));
	}

	public void ClearPrefs() {
		PlayerPrefs.DeleteAll ();
		PlayerPrefs.Save ();
		Application.Quit();
	}

	public void PlayHO (string level) {
		PersistentAnchor.StartCoroutineOnAnchor(PlayHO_C(level));
	}

	private IEnumerator PlayHO_C(string level) {
		Debug.Log("loading...");
		// LoadScene completes on the next frame, so starters are searched for only after one
		// yield; FindObjectsOfTypeAll also returns inactive objects, and the loop polls every
		// frame with no limit.
		SceneManager.LoadScene(level);
		yield return null;

		MIVEFEN.Test.DummyGameStarter[] dgs = Resources.FindObjectsOfTypeAll<MIVEFEN.Test.DummyGameStarter>();

		while(dgs == null || dgs.Length == 0) {
			Debug.Log (".");
			yield return null;
			dgs = Resources.FindObjectsOfTypeAll<MIVEFEN.Test.DummyGameStarter>();
		}

		// The first starter is used when it is tagged DEBUG. Otherwise the second one found is
		// used, or the first when it is the only one.
		if(dgs[0].gameObject != null && dgs[0].gameObject.tag == "DEBUG") {
			dgs[0].gameObject.SetActive(true);
		} else {
			// With one starter the index is Min(1, 0) = 0; with three it is 1.
			dgs[Mathf.Min(1, dgs.Length - 1)].gameObject.SetActive(true);
		}
	}

	public void AddCombo () {
		Player.inventory.Add("full_combo", 10);
	}
	public void AddEnergyBox () {
		Player.inventory.Add("energy_box", 10);
	}

	public void AddBonusHint () {
		Player.inventory.Add("bonus_hint", 10);
	}

	public void AddMoney () {
		Player.AddMoney(100000);
	}

	public void AddStars () {
		Player.AddStars (666);
	}

	public void Disable () {
		this.gameObject.SetActive (false);
	}

	public void LoadDebug () {
		SceneManager.LoadScene ("__ScenarioSelector");
	}

	public void LoadDialogViewer () {
		SceneManager.LoadScene ("__DialogTester");
	}

	public void UnlokGivenScenario (InputField idx) {
		// Int32.Parse throws on empty or non-numeric text.
		ScenarioListManager.lastUnlockedScenario = Int32.Parse(idx.text);
	}
}
