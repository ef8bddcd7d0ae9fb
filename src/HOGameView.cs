/*
 * Scene view for the hidden-object game, reached by HOGame through the static instance set in
 * Awake. It shows the score, the found count, the slot names, the combo fill, a running clock, and
 * the hint and found effects. It forwards misses to the background and the final result to the
 * results popup.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

public class HOGameView : MonoBehaviour, IHardwareBackable {
	
	public static HOGameView instance {
		get {
			return _instance;
		}
	}
	
	private static HOGameView _instance;
	
	public UnityEngine.UI.Text pointsFloatingText;
	public GameObject pointsFloatingGO;
	public Text gameTimer;
	public Text points;
	public Image comboView;
	public Text[] slots;
	public Text objectsTotal;
	public Text objectsLeft;
	public HOResultsView resultsPopup;
	public HOBackground bgView;
	public GameObject HintFX;
	private GameObject hintFXCache;
	public GameObject FoundFX;
	private GameObject foundFXCache;
	private float lastT = -1.0f;
	
	void Awake () {
		_instance = this;
		Reset ();
		HardwareBackHandler.Register(this);
	}

	/// <summary>
	/// A lastT of -1 makes the next Update redraw the clock at once.
	/// </summary>
	public void Reset() {
		comboView.fillAmount = 0f;
		lastT = -1f;
		points.text = "0";
	}

	/// <summary>
	/// left is the number of items still to find, and the label shows how many were found: left 3
	/// of 10 shows 7.
	/// </summary>
	public void UpdateObjects(int left, int total) {
		Debug.Log(string.Format("{0}/{1}", total - left, total));
		objectsTotal.text = total.ToString();
		objectsLeft.text = (total - left).ToString();
	}

	public void PickUpItem(HOItem item, int newTotalPoints) {
		// One instance of each effect is created on first use and then moved and reused; picking
		// an item hides the hint marker.
		if(hintFXCache != null) {
			hintFXCache.SetActive(false);
		}
		if(foundFXCache == null) {
			foundFXCache = GameObject.Instantiate(FoundFX);
		}
		var p = item.gameObject.transform.position;
		p.z = 1f;
		foundFXCache.transform.position = p;
		foundFXCache.SetActive(true);
		item.gameObject.SetActive(false);
		points.text = newTotalPoints.ToString();
		StartCoroutine(PointsFloatingTextC(item));
	}
	
	IEnumerator PointsFloatingTextC(HOItem item) {
		pointsFloatingGO.SetActive(true);
		pointsFloatingGO.transform.position = item.gameObject.transform.position;
		// basePoints here holds the points HOGame awarded for this pick, including the combo
		// multiplier.
		pointsFloatingText.text = "+ " + item.basePoints;
		yield return new WaitForSeconds(1.0f);
		pointsFloatingGO.SetActive(false);
	}
	
	public void BackgroundClick() {
		bgView.BackgroundClick();
	}

	public void ChangeComboLevel(float newLevel) {
		// Fill is the level divided by maxComboLevel, so level 2.5 fills half the bar.
		comboView.fillAmount = newLevel / HOGame.maxComboLevel;
	}
	
	public void ShowHint(HOItem it) {
		Debug.Log("showing hint for " + it);
		if(hintFXCache == null) {
			hintFXCache = GameObject.Instantiate(HintFX);
		}
		var pos = it.gameObject.transform.position;
		pos.z = 1f;
		hintFXCache.transform.position = pos;
		hintFXCache.SetActive(true);
	}
	
	public void UpdateFindableList(HOItem[] items) {
		for(int i=0; i<items.Length; i++) {
			// Items beyond the number of slot labels are ignored, and NoItem leaves its label
			// empty.
			if(slots.Length <= i) break;
			if(items[i] != HOItem.NoItem) {
				slots[i].text = items[i].name;
			} else {
				slots[i].text = string.Empty;
			}
		}
	}
	
	public void GameOver(HOResult result, string location_id) {
		resultsPopup.ShowResult(result, location_id);
	}
	
	void Update () {
		if (!HOGame.running) {
			return;
		}
		float DT = Time.time - HOGame.gameStartTime;
		// Redraws about once a second: 3725 s shows 01:02:05 and 125 s shows 02:05.
		if (DT > lastT + 0.9f) {
			float DTHours = Mathf.FloorToInt(DT / (60 * 60));
			float DTMinutes = Mathf.FloorToInt((DT - DTHours * 60 * 60) / 60);
			float DTSeconds = Mathf.FloorToInt(DT - DTHours * 60 * 60 - DTMinutes * 60);
			if (DTHours > 0) {
				gameTimer.text = string.Format("{0:00}:{1:00}:{2:00}", DTHours, DTMinutes, DTSeconds);
			} else {
				gameTimer.text = string.Format("{0:00}:{1:00}", DTMinutes, DTSeconds);
			}
			lastT = DT;
		}
	}


	void OnDestroy() {
		Reset();
		HardwareBackHandler.Deregister(this);
	}

	public void HardwareBackAction() {
	}
}
