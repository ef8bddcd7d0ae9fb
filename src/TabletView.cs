/*
 * Tablet panel summarizing the current scenario. Refresh runs on each enable: it picks the
 * location sprite and background by top location, then fills in progress, scenario number and
 * names. Close deregisters back handling itself, as the class has no OnDisable.
 */
using MIVEFEN.F260.i18n;
using UnityEngine;
using UnityEngine.UI;

public class TabletView : MonoBehaviour, IHardwareBackable, IRefreshable
{
	public Sprite house, school, park;
	public LoadingView progressBar;
	public Text scenarioName;
	public Image scenarioProgressBG;
	public Text locationName;
	public Image locationImage;
	public GameObject noEvidenceYet;
	
	public void ShowChangeAvatarPopup()
	{
        PopupController.ShowShopSkinsPopup();
	}

	private static System.Action<bool> ft;

	public void FamilyFriendlyClick()
	{
		// As in FamilyFriendlyPopup, the page opens only after the parental gate reports success.
		ParentalGateBinding.ChangeAction((bool success) =>
			{
				if (success)
				{
					Application.OpenURL("http://familysite.example/");
				}
			}
		);
		ParentalGateBinding.Show();
	}

	void OnEnable()
	{
		Refresh();
		HardwareBackHandler.Register(this);
	}

	public void Refresh()
	{
		ETopLocation topLocation = ScenarioListManager.GetTopLocationFor(ScenarioListManager.getCurrentScenarioId());
		Debug.Log(topLocation + "; " + ScenarioListManager.getCurrentScenarioId());

		Sprite img = null;
		// Top locations other than House, School and Park leave locationImage unchanged and set
		// the background to null.
		switch (topLocation)
		{
			case ETopLocation.House:
				locationImage.sprite = house;
				img = Resources.Load<Sprite>("minigame_bg/minigame_bg_01");
				break;
			case ETopLocation.School:
				locationImage.sprite = school;
				img = Resources.Load<Sprite>("minigame_bg/minigame_bg_02");
				break;
			case ETopLocation.Park:
				locationImage.sprite = park;
				img = Resources.Load<Sprite>("minigame_bg/minigame_bg_04");
				break;
		}
		progressBar.SetProgress(ScenarioController.GetProgress());
		// The number is lastUnlockedScenario plus one, so 0 shows as "#1" followed by the loaded
		// scenario name.
		scenarioName.text = string.Format("#{0} {1}", ScenarioListManager.lastUnlockedScenario+1, ScenarioController.GetLoadedScenarioName());
		scenarioProgressBG.sprite = img;
		locationName.text = ETopLocationMethods.GetName(topLocation);
	}
    
    public void Close()
	{
		HardwareBackHandler.Deregister(this);
		gameObject.SetActive(false);
	}

	public void HardwareBackAction()
	{
		Close();
	}
}
