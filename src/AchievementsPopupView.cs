/*
 * Popup showing, for each mapped achievement type, its current tier's progress, claim state and
 * localized description. Show draws once and subscribes to Achievements.refreshEvent so claims
 * redraw it. Close undoes both, and the hardware back button also closes it.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using MIVEFEN.F260.i18n;

public class AchievementsPopupView : MonoBehaviour, IHardwareBackable {
	
	[Serializable]
	public class AchievViewMapping
	{
		public Achievement.Type type;
		public LoadingView progress;
		public GameObject claimButton;
		public GameObject allDoneButton;
		public Text descr;
	}

	public AchievViewMapping[] achievViews;
	
	public void Show()
	{
		Refresh();
		Achievements.refreshEvent += Refresh;
		HardwareBackHandler.Register(this);
	}
	
	private void Refresh()
	{
		gameObject.SetActive(true);
		for (int i = 0; i < achievViews.Length; i++) {
			Achievement currentAchiev = Achievements.GetCurrentAchievement(achievViews[i].type);
			achievViews[i].progress.SetProgress(currentAchiev.getProgress());
			// The claim and all-done buttons are never on together. All done appears only when the
			// current tier is the last one and is claimed.
			achievViews[i].claimButton.SetActive(currentAchiev.isCompleted() && !currentAchiev.isClaimed());
			achievViews[i].allDoneButton.SetActive(currentAchiev.isCompleted() && currentAchiev.isClaimed());
			achievViews[i].descr.text = string.Format(LocalizedText.GetKey("ac_descr_" + currentAchiev.type), currentAchiev.requiredValue);
		}
	}
	
	public void Close()
	{
		Achievements.refreshEvent -= Refresh;
		gameObject.SetActive(false);
		HardwareBackHandler.Deregister(this);
	}
	
	/// <summary>
	/// Takes an int so a UI button can bind to it; 0 to 4 map to the enum's declaration order.
	/// </summary>
	public void Claim(int type)
	{
		Achievements.TryClaim((Achievement.Type)type);
	}
	
	public void HardwareBackAction()
	{
		Close();
	}
}
