/*
 * Switches the lab screen between its four pages, one active at a time, or loads the map scene. On
 * enable, it becomes the static instance, shows the Scenes page, registers as the scenario's
 * target receiver and calls ScenarioController.Step. SetTarget opens the page for each scenario
 * action and raises a toast for it. Each page change also updates the highlight on every bottom
 * bar that exists.
 */
using System;
using UnityEngine;

public partial class LabMenu : MonoBehaviour, ITargetReceiver
{
    public static LabMenu instance;
    public GameObject analyzeItemPage;
    public GameObject analyzeListPage;
    public GameObject suspectsPage;
    public GameObject locationListPage;

    private void OnEnable()
    {
        instance = this;
        ShowPage(ELabPage.Scenes);
        ScenarioController.RegisterTargetReceiver(this);
        ScenarioController.Step();
    }

    private void OnDestroy()
    {
        instance = null;
    }

    public void HardwareBackAction()
    {
    }

    private void LoadMapScene()
    {
        PersistentAnchor.StartCoroutineOnAnchor(LoadingHelper.Load("MainUI", null));
    }

    public void ShowPage(ELabPage page)
    {
        // Unity's null test is true once this menu is destroyed, so a late call, such as one from
        // a scene-load callback, does nothing.
        if (this == null)
        {
            return;
        }
        switch (page)
        {
            case ELabPage.Scenes:
                locationListPage.SetActive(true);
                // BroadcastMessage reaches RefreshView on the location page and on its children.
                locationListPage.BroadcastMessage("RefreshView");
                analyzeItemPage.SetActive(false);
                analyzeListPage.SetActive(false);
                suspectsPage.SetActive(false);
                break;
            case ELabPage.Evidence:
                locationListPage.SetActive(false);
                analyzeItemPage.SetActive(true);
                // Called even when the page was already active, in which case OnEnable does not
                // run again to refresh it.
                analyzeItemPage.SendMessage("RefreshView");
                analyzeListPage.SetActive(false);
                suspectsPage.SetActive(false);
                break;
            case ELabPage.AnalyzeList:
                locationListPage.SetActive(false);
                analyzeItemPage.SetActive(false);
                analyzeListPage.SetActive(true);
                suspectsPage.SetActive(false);
                break;
            case ELabPage.Suspects:
                locationListPage.SetActive(false);
                analyzeItemPage.SetActive(false);
                analyzeListPage.SetActive(false);
                suspectsPage.SetActive(true);
                suspectsPage.SendMessage("RefreshView");
                break;
            case ELabPage.Map:
                // Loading the map leaves every page as it was.
                LoadMapScene();
                break;
        }
        foreach (LabBottomBar bottomBar in FindObjectsOfType(typeof(LabBottomBar)))
        {
            bottomBar.UpdatePage(page);
        }
    }

    public void SetTarget(string scenarioId, SCAction action)
    {
        Debug.Log("gameObject.scene: " + gameObject.scene.name);
        Debug.Log("Received SetTarget(" + scenarioId + ", " + action + ")");
        switch (action.type)
        {
            case SCAction.Type.Investigate:
                Debug.Log("Received investigate action for " + action.param1);
                ToastManager.Raise("investigate." + action.param1);
                ShowPage(ELabPage.AnalyzeList);
                break;
            case SCAction.Type.Interrogate:
                Debug.Log("Received interrogate action for " + action.param1);
                // param2 holds the interrogation cost; int.Parse throws if it is not a whole
                // number.
                InterrogateLabPage.SetCharacter(SCCharacterList.GetCharacter(ScenarioController.GetCurrentScenarioId(), action.param1).SetCost(int.Parse(action.param2)));
                ToastManager.Raise("interrogate." + action.param1);
                ShowPage(ELabPage.Suspects);
                break;
            case SCAction.Type.IndicateCulprit:
                // param2 is parsed as an int here too, with the same failure on text that is not a
                // number.
                InterrogateLabPage.SetCulprit(action.param1, int.Parse(action.param2));
                ShowPage(ELabPage.Suspects);
                ToastManager.Raise("indicate_culprit." + action.param1);
                break;
            case SCAction.Type.HiddenObjects:
                ShowPage(ELabPage.Scenes);
                ToastManager.Raise("hidden_objects." + action.param1);
                break;
            default:
                Debug.LogError("Received wrong action in SetTarget: " + action);
                break;
        }
    }
}
