/*
 * Shows how many achievement types have a claimable tier, and hides itself when there are none.
 */
using UnityEngine;
using UnityEngine.UI;

public class CompletedAchievementCountToast : MonoBehaviour {

	public Text counter;
	
	void OnEnable()
	{
		Refresh();
		Achievements.refreshEvent += Refresh;
	}
	
	void OnDisable()
	{
		Achievements.refreshEvent -= Refresh;
	}
	
	void OnDestroy()
	{
		Achievements.refreshEvent -= Refresh;
	}
	
	void Refresh()
	{
		int currCount = Achievements.CountCompleted();
		// Deactivating triggers OnDisable, which unsubscribes, so a hidden toast stays hidden
		// until something enables it again.
		gameObject.SetActive(currCount != 0);
		
		if (counter != null) {
			counter.text = currCount.ToString();
		}
	}
}
