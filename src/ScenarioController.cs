/*
 * Runs the loaded scenario as a list of parsed actions walked by one shared index. Load turns the
 * scenario text resource into SCAction lines and restores the saved index. Step dispatches the
 * action at the index through the handlers table. A handler then does one of three things: it
 * advances on its own (AddItem, AddCharacter, ShowMoral, Dialog); it opens a scene whose end calls
 * Cleanup; or it hands the action to the registered target receiver and waits. GameFinished and
 * Interrogated move the index when they match the waiting action. Running past the end resets the
 * index and unlocks the next scenario through ScenarioListManager.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine.SceneManagement;
using System.Collections;
using MIVEFEN.F260.Dialog;
using System.Linq;
using System;

public static class ScenarioController
{
	private static string loadedScenarioId;

	/// <summary>
	/// Actions of the loaded scenario in file order; the index points into this list.
	/// </summary>
	private static List<SCAction> _scenario = new List<SCAction>();

	private static readonly Regex comment_regex = new Regex("#.*$");

	/// <summary>
	/// Position of the current action, stored in PlayerPrefs under "scenario.&lt;id&gt;.progress".
	/// </summary>
	private static int index;

	private static ITargetReceiver targetReceiver = null;

	private static Dictionary<string, string> scenarioNames;

	/// <summary>
	/// Set by LoadAndContinue to the scene that was active before a load; Cleanup uses it to choose
	/// between unloading the given scene and loading LabUI back.
	/// </summary>
	private static string lastScene = null;

	/// <summary>
	/// While true, Step and Progress return at once without moving or saving the index.
	/// </summary>
	public static bool scenarioDisabled = false;

	private static DialogView dv;

	private static IDialog d;

	/// <summary>
	/// Step returns the handler's result: true once the step has been dispatched, and false for
	/// user actions that wait on the target receiver.
	/// </summary>
	private static Dictionary<SCAction.Type, System.Func<SCAction, bool> > handlers 
		= new Dictionary<SCAction.Type, Func<SCAction, bool>>()
	{
		{ SCAction.Type.HiddenObjects, GenericUserActionHandler },
		{ SCAction.Type.Investigate, GenericUserActionHandler },
		{ SCAction.Type.Interrogate, GenericUserActionHandler },
		{ SCAction.Type.CleanMinigame, CleanMGActionHandler },
		{ SCAction.Type.FindMinigame, FindMGActionHandler },
		{ SCAction.Type.PuzzleMinigame, PuzzleMGActionHandler },
		{ SCAction.Type.Dialog, DialogActionHandler },
		{ SCAction.Type.IndicateCulprit, GenericUserActionHandler},
		{ SCAction.Type.AddCharacter, AddCharacterHandler},
		{ SCAction.Type.AddItem, AddItemHandler},
		{ SCAction.Type.ShowMoral, ShowMoralHandler},
	};
	
	public static void Load(string scenario_id)
	{
		// The name table is filled indirectly, because ScenarioListManager.Load reloads the list
		// and calls SetNames.
		if(scenarioNames == null)
			ScenarioListManager.Load();
		_scenario.Clear();
		loadedScenarioId = scenario_id;
		InterrogateLabPage.SetCulprit(null);
		
		Debug.Log("Loading scenario " + scenario_id);
		// The reset above happens before this check, so a null or empty id leaves no actions and
		// keeps the index unchanged.
		if (string.IsNullOrEmpty(scenario_id)) return;
		
		var scenario = Resources.Load<TextAsset>("Scenario/" + scenario_id);
		// Without RegexOptions.Multiline, $ matches only at the end of the text (or before a final
		// newline), so this pass strips only a comment on the last line; the per-line pass below
		// removes the others.
		var no_comments = comment_regex.Replace(scenario.text, string.Empty);
		var lines = no_comments.Split('\n');
		for (int i = 0; i < lines.Length; i++) {
			string line = lines[i];
			
			// A line that held only a comment, or only the \r left by a CRLF ending, becomes empty
			// and is skipped.
			line = comment_regex.Replace(line, string.Empty).Replace("\r", string.Empty);
			
			if (string.IsNullOrEmpty(line)) continue;
			
			Debug.Log("parsing line: " + line);
			
			var action = new SCAction(line.Replace("\r", string.Empty));
			
			_scenario.Add(action);
		}
		
		// Resumes from the saved index, or 0 for a scenario never saved.
		index = PlayerPrefs.GetInt("scenario." + scenario_id + ".progress", 0);
	}

	public static void SetNames(Dictionary<string, string> names)
	{
		scenarioNames = names;
	}
	
	/// <summary>
	/// For id "s1" at index 3, this writes 3 under "scenario.s1.progress".
	/// </summary>
	public static void SaveProgress()
	{
		Debug.Log("Saving progress for " + loadedScenarioId + " at " + index);
		PlayerPrefs.SetInt("scenario." + loadedScenarioId + ".progress", index);
		PlayerPrefs.Save();
	}
	
	/// <summary>
	/// Stores back the result of SetCallback on the action after the current one; a null callback
	/// is ignored, and index+1 must lie within the list.
	/// </summary>
	public static void AddCallbackToNextStep(Action callback)
	{
		if(callback != null) {
			_scenario[index+1] = _scenario[index+1].SetCallback(callback);
		}
	}

	public static SCAction GetCurrentAction()
	{
		return _scenario[index];
	}

	public static void Progress(bool withStep = true)
	{
		if(scenarioDisabled)
			return;
		index++;
		// With withStep false, the index only moves and is saved; the next action does not run.
		if (index < _scenario.Count && withStep)
			Step();
		else if(index >= _scenario.Count)
		{
			// Past the end the scenario is finished: its end is saved under its own id, then index
			// resets and the next scenario is unlocked.
			SaveProgress();
			index = 0;
			loadedScenarioId = null;
			ScenarioListManager.UnlockNextScenario();
		}
		SaveProgress();
	}

	public static bool Step()
	{
		if(scenarioDisabled) {
			return false;
		}
		// Saving before dispatch means a restart resumes at this same action.
		SaveProgress();
		if(_scenario.Count > index) Debug.Log("step: " + _scenario[index]);
		if (index < _scenario.Count) {
			return handlers[_scenario[index].type].Invoke(_scenario[index]);
		} else {
			// An index past the last action ends the scenario in the same way as Progress: the
			// index goes back to 0, the id is cleared and the next scenario is unlocked.
			index = 0;
			loadedScenarioId = null;
			ScenarioListManager.UnlockNextScenario();
		}
		return true;
	}

	/// <summary>
	/// When lastScene is empty, the named scene is unloaded; otherwise LabUI is loaded back through
	/// LoadAndContinue and lastScene is cleared.
	/// </summary>
	private static void Cleanup(string scene, System.Action callback)
	{
		if(string.IsNullOrEmpty(lastScene)) {
			SceneManager.UnloadScene(scene);
			Resources.UnloadUnusedAssets();
		} else
		{	
			PersistentAnchor.StartCoroutineOnAnchor(LoadAndContinue("LabUI", delegate {
					Resources.UnloadUnusedAssets();
				})
			);
			lastScene = null;
		}

		// The callback runs directly after the load is started, not from the load's completion
		// delegate.
		if(callback != null)
			callback();
	}

	/// <summary>
	/// Recording the active scene here is what later sends Cleanup down the LabUI path.
	/// </summary>
	private static IEnumerator LoadAndContinue(string name, Action callback)
	{
		lastScene = string.Copy(SceneManager.GetActiveScene().name);

		yield return LoadingHelper.Load(name, callback);
	}

	/// <summary>
	/// On first use, loads the Dialog scene additively and waits two frames before reading the view
	/// registered under "dialog"; later calls reuse that cached view.
	/// </summary>
	private static IEnumerator SampleDialogStartC(SCAction action) {
		if(dv == null) {
			SceneManager.LoadScene("Dialog", LoadSceneMode.Additive);
			yield return null;
			yield return null;
			dv = DialogView.existingDialogViews["dialog"];
		}
		d = DialogStarter.Create(
			action.param1
			);
		// Item sprites are passed to the view only when both the view and the dialog support
		// items.
		if(dv is DialogViewWithItems && d is IItemContainer) {
			var dvi = dv as DialogViewWithItems;
			dvi.SetItems((d as IItemContainer).GetItems().Select(scit => {
				return SCItemBuilder.GetImageFor(scit);
			}).ToList());
		}
		DialogController.instance.AttachView(dv);
		// When the dialog ends, Cleanup unloads the Dialog scene and Step runs the action at the
		// index, which DialogActionHandler has already moved past this dialog.
		DialogController.instance.SetCallback(delegate {
				Cleanup("Dialog", action.callback);
				Step();
			});
		DialogController.instance.StartDialog(d);
	}

	/// <summary>
	/// The index moves past the dialog and is saved at once, while the dialog starts in a
	/// coroutine; the next action runs only from the dialog's end callback.
	/// </summary>
	private static bool DialogActionHandler(SCAction action) {
		PersistentAnchor.StartCoroutineOnAnchor(SampleDialogStartC(action));
		index++;
		SaveProgress();
		return true;
	}
		
	/// <summary>
	/// After the scene loads, the controller gets param1..param3 and an end delegate that calls
	/// Cleanup, and the game starts from the play popup's callback. The index stays put until
	/// GameFinished receives this action's location id.
	/// </summary>
	private static bool CleanMGActionHandler(SCAction action)
	{
		AnalyticsManager.instance.ga.LogScreen("CleanMinigame");
		PersistentAnchor.StartCoroutineOnAnchor(LoadAndContinue("CleanMinigame", delegate {
				CleanMinigameController.instance.Setup(
					new CMGSetupData(
						action.param1, // location_id
						action.param2, // dirtiness_degree
						action.param3, // next item
						delegate {
							Cleanup("CleanMinigame", action.callback);
						}
					)
				);
			PopupController.ShowClearMGPlayPopup(() => {
				CleanMinigameController.instance.StartGame();
			});
			}
		));
		return true;
	}
	
	/// <summary>
	/// Follows the same pattern as the clean minigame, with param2 passed as the object count.
	/// </summary>
	private static bool FindMGActionHandler(SCAction action)
	{
		AnalyticsManager.instance.ga.LogScreen("FindMinigame");
		PersistentAnchor.StartCoroutineOnAnchor(LoadAndContinue("FindMinigame", delegate{
				FMGController.Setup(new FMGSetupData(
					action.param1,	// location_id
					action.param2,	// object count
					action.param3,	// item
					delegate { Cleanup("FindMinigame", action.callback); }
				));
			PopupController.ShowFindMGPlayPopup(() => {
				FMGController.StartGame();
			});
			}));
		return true;
	}
	
	/// <summary>
	/// Here the scene name comes from param1, and the end callback is set inside the popup callback
	/// just before StartGame, so Cleanup targets that same param1 scene.
	/// </summary>
	private static bool PuzzleMGActionHandler(SCAction action)
	{
		AnalyticsManager.instance.ga.LogScreen("PuzzleMinigame");
		PersistentAnchor.StartCoroutineOnAnchor(LoadAndContinue(action.param1,
			delegate {
				PuzzleController.instance.SetItem(action.param3);
				PopupController.ShowPuzzlePlayPopup(() => {
					PuzzleController.instance.SetCallback(delegate { Cleanup(action.param1, action.callback); });
					PuzzleController.instance.StartGame();
				});
			}
		));
		
		return true;
	}


	private static bool AddItemHandler(SCAction action)
	{
		// param2 and param3 are parsed with int.Parse as cost and time, so non-numeric text
		// throws. Both calls below use the loaded id, since GetCurrentScenarioId returns the same
		// field.
		var item = SCItemBuilder.BuildFor(action.param1, int.Parse(action.param2), int.Parse(action.param3));
		
		ScenarioItemsManager.Add(loadedScenarioId, item);

		// set as next item to found automatically
		ScenarioItemsManager.SetNext(GetCurrentScenarioId(), item);
		
		// withStep defaults to true, so the next action runs at once and consecutive AddItem lines
		// run in one call chain.
		Progress();
		return true;
	}

	/// <summary>
	/// HiddenObjects also unlocks the param1 location and queues the param2 item, with zero cost
	/// and time, as the scenario's next item. Every type handled here then waits on the receiver
	/// without moving the index.
	/// </summary>
	private static bool GenericUserActionHandler(SCAction action)
	{
		if(action.type == SCAction.Type.HiddenObjects) {
			AnalyticsManager.instance.ga.LogScreen("HiddenObjects");
			LocationList.locations[action.param1].Unlock();

			var item = SCItemBuilder.BuildFor(action.param2, 0, 0);

			ScenarioItemsManager.SetNext(loadedScenarioId, item);
		}

		if(targetReceiver != null)
			targetReceiver.SetTarget(loadedScenarioId, action);
		else
			Debug.LogWarning("Target receiver is null!");
		return false; // wait for response from service point
	}

	/// <summary>
	/// param1 holds a serialized character, which is passed to SCCharacterList.AddIfNotPresent for
	/// the current scenario before Progress runs the next action.
	/// </summary>
	private static bool AddCharacterHandler(SCAction action)
	{
		SCCharacterList.AddIfNotPresent(ScenarioController.GetCurrentScenarioId(), 
		                                SCCharacter.Deserialize(action.param1));
		Debug.Log(action.param1);
		
		Progress();

		return true;
	}

	private static bool ShowMoralHandler(SCAction action)
	{
		PopupController.ShowFamilyFriendlyPopup(action.param1);

		// Clearing the id before Step means the following steps run without a current scenario id;
		// the step past the moral is saved under the scenario's own id first.
		index++;
		SaveProgress();
		loadedScenarioId = string.Empty;
		// Step runs the next action at once; if the moral was the last action, it resets the index
		// and unlocks the next scenario.
		Step();
		return true;
	}


	/// <summary>
	/// Advances and saves only when the index is in range and location_id equals the current
	/// action's param1; the next action is not run. For example, if the waiting action at index 4
	/// has param1 "loc2", GameFinished("loc2") moves the index to 5.
	/// </summary>
	public static void GameFinished(string location_id)
	{
		if (index < _scenario.Count) {
			// check if it IS the scenario we expected to see
			if (location_id.Equals(_scenario[index].param1)) {
				index++;
				SaveProgress();
			}
		}
	}

	/// <summary>
	/// Only one receiver is held, so each call replaces the previous one.
	/// </summary>
	public static void RegisterTargetReceiver(ITargetReceiver receiver)
	{
		Debug.Log("Registering target receiver: " + receiver);
		targetReceiver = receiver;
	}

	public static string GetCurrentScenarioId()
	{
		return loadedScenarioId;
	}

	/// <summary>
	/// Indexes the table directly, so a null or unknown id throws.
	/// </summary>
	public static string GetLoadedScenarioName()
	{
		return scenarioNames[loadedScenarioId];
	}

	/// <summary>
	/// A null, empty or unknown id logs an error and returns an empty string.
	/// </summary>
	public static string GetScenarioName(string id)
	{
		if(!string.IsNullOrEmpty(id))
		if(scenarioNames.ContainsKey(id))
			return scenarioNames[id];
		Debug.LogError("Error trying to get name for scenario '" + id + "'");
		return string.Empty;
	}


	/// <summary>
	/// Advances only while the current action is Interrogate and ch equals the character listed
	/// under param1 for the current scenario; like GameFinished, it saves but does not step.
	/// </summary>
	public static void Interrogated(SCCharacter ch)
	{
		if (index < _scenario.Count && _scenario[index].type == SCAction.Type.Interrogate) {
			// check if it IS the scenario we expected to see
			if (ch.Equals(SCCharacterList.GetCharacter(GetCurrentScenarioId(), _scenario[index].param1))) {
				index++;
				SaveProgress();
			}
		}
	}

	/// <summary>
	/// After a finish the id is null, so this returns false for any non-null id.
	/// </summary>
	public static bool IsCurrentScenario(string id)
	{
		Debug.Log(string.Format("req id: {0}; id: {1}; index: {2}; count: {3}", id, GetCurrentScenarioId(), index, _scenario.Count));

		return id == GetCurrentScenarioId() && index < _scenario.Count;
	}
	
	/// <summary>
	/// Index 3 of 12 gives 0.25; with no actions loaded, the float division 0/0 gives NaN.
	/// </summary>
	public static float GetProgress() {
		return (float)index / (float)_scenario.Count;
	}

}
