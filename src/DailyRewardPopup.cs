/*
 * Daily reward calendar: Show highlights the given day among the slots and sets the static
 * popupActive flag, and Close clears the flag again.
 */
using UnityEngine;
using UnityEngine.UI;

public class DailyRewardPopup : MonoBehaviour, IHardwareBackable {

    public Image[] days;
    public GameObject[] completeMark;
    public Color pastColor = Color.gray;
    public Color futureColor = Color.gray;
    private int day;
    public static bool popupActive;

	public void Show(int day) {
        this.day = day;
        popupActive = true;

        // completeMark must be at least as long as days. For day 2, marks 0 to 2 are on, slots 0
        // and 1 get pastColor, slot 2 turns white and the rest get futureColor.
        for (int i = 0; i < days.Length; i++) {
            completeMark[i].SetActive(i <= day);
            days[i].color = i < day ? pastColor : i == day ? Color.white : futureColor;
        }

        gameObject.SetActive (true);
	}

	private void EndEase()
	{
		// Resets this mark's scale when closing, so day must be a valid completeMark index.
		completeMark[day].transform.localScale = Vector3.one;
	}

    public void Close() {
        StopAllCoroutines();
        EndEase();
        popupActive = false;
        gameObject.SetActive (false);
    }
    
    void OnEnable()
    {
        HardwareBackHandler.Register(this);
    }

    void OnDisable()
    {
        HardwareBackHandler.Deregister(this);
    }

    public void HardwareBackAction()
    {
        Close();
    }
}
