/*
 * Results popup shown by HOGameView.GameOver. ShowResult fills page1 with the time, the score
 * after penalty, coins and evidence images, then starts AnimatePoints. AnimatePoints waits until
 * page1 is dismissed, then animates the star meter and points-to-next-star from the values read in
 * ShowResult to the location's current values. Each click or hardware back advances one step:
 * page1 to page2, then stopping the animation, then hiding the popup and calling
 * HOGame.ContinueAfterGame.
 */
using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using MIVEFEN.F260;
using MIVEFEN.F260.i18n;

public class HOResultsView : MonoBehaviour, IHardwareBackable {
	public GameObject page1;
	public GameObject page2;
	public Text timeText;
	public Text itemsText;
	public Text coinsText;
	public Text pointsToNextStarT;
	public Image[] stars;
	public Text starsPercent;
	public Text starsAmount;
	public Color starColorLow;
	public Color starColorFull;
	private const float ANIM_TIME = 1.0f;
	public Image[] evidence;
	public GameObject evidenceText;
	
	private bool stopAnimation = false;
	private int startPoints = 0;
	private int endPoints = 0;
	private float startStars = 0.0f;
	private float endStars = 0.0f;
	private string location_id;

	void OnEnable() {
		HardwareBackHandler.Register(this);
	}

	void OnDisable() {
		HardwareBackHandler.Deregister(this);
	}
	
	public void HardwareBackAction() {
		OnClick();
	}

	/// <summary>
	/// Shows the fractional part of the star count on stars[0]: 2.4 stars gives 40 % and "2/15" for
	/// a House location, while reaching the maximum shows a full star at 100 %; the 0.0001
	/// tolerance absorbs float error.
	/// </summary>
	private void SetStars(float totalFill) {
		var r = totalFill - Mathf.FloorToInt(totalFill);
		if(totalFill >= StarMapper.getMaxStarsFor(location_id) - 0.0001) {
			r = 1;
		}
		if(starsPercent != null) {
			starsPercent.text = string.Format("{0:#0} %", 100f*r);
		}
		stars[0].fillAmount = r;
		stars[0].color = Color.Lerp(starColorLow, starColorFull, r);
		starsAmount.text = string.Format("{0}/{1}", Mathf.FloorToInt(totalFill), StarMapper.getMaxStarsFor(location_id));
	}

	private IEnumerator AnimatePoints() {
		SetStars(startStars);
		while(page1.activeSelf) { // wait for end of page1 display time
			yield return null;
		}
		yield return null; // just double protection
		// Read here rather than in ShowResult, so these values can include changes made by
		// addPointsEvent handlers, which EndGame runs after ShowResult.
		endStars = LocationList.locations[location_id].stars;
		endPoints = LocationList.locations[location_id].pointsToNextStar;
		float t = 0.0f;
		// t serves as both elapsed seconds and the Lerp fraction; stopAnimation set by OnClick
		// ends the loop early, and the final values are written below.
		while(!stopAnimation && t < ANIM_TIME) {
			SetStars(Mathf.Lerp(startStars, endStars, t));
			pointsToNextStarT.text = string.Format(LocalizedText.GetKey("fmt_points_to_next_star"), Mathf.RoundToInt(Mathf.Lerp(startPoints, endPoints, t)));
			t += Time.deltaTime;
			yield return null;
		}
		pointsToNextStarT.text = string.Format(LocalizedText.GetKey("fmt_points_to_next_star"), endPoints);
		SetStars(LocationList.locations[location_id].stars);
		stopAnimation = true;
	}
	
	public void ShowResult(HOResult result, string location_id) {
		AudioManager.instance.PlayHOResults();
		stopAnimation = false;
		this.location_id = location_id;
		var loc = LocationList.locations[location_id];
		startPoints = loc.pointsToNextStar;
		startStars = loc.stars;
		Debug.Log(result.itemIds.Length);
		// The evidence caption shows only if at least one id is non-empty, and each evidence
		// image's parent is hidden for a missing or empty id.
		evidenceText.SetActive (result.itemIds.Any(s => !string.IsNullOrEmpty(s)));
		for (int i=0; i<evidence.Length; i++) {
			if (i >= result.itemIds.Length || string.IsNullOrEmpty (result.itemIds [i])) {
				evidence [i].transform.parent.gameObject.SetActive (false);
			} else {
				evidence [i].transform.parent.gameObject.SetActive (true);
				evidence [i].sprite = SCItemBuilder.GetImageFor (result.itemIds [i]);
			}
		}

		page2.SetActive(false);
		page1.SetActive(true);
		const int secondsPerMinute = 60;
		// Minutes and seconds of the rounded time, so e.g. 59.6 s gives 1:00.
		int minutes = Mathf.RoundToInt(result.time) / secondsPerMinute;
		int seconds = Mathf.RoundToInt(result.time) - minutes * secondsPerMinute;
		timeText.text = string.Format("{0:#0}:{1:00}", minutes, seconds);
		// The penalty can exceed the score, so points are clamped to 0: a score of 45000 with a
		// penalty of 29500 gives 15500 points and 15 coins.
		int points = Mathf.Max(0, result.score - result.penalty);
		endPoints = points;
		itemsText.text = points.ToString();
		coinsText.text = HOCoinsMapper.map(points).ToString ();
		gameObject.SetActive (true);
		StartCoroutine(AnimatePoints());
	}
	
	/// <summary>
	/// The last branch is reached only after page1 is closed and the animation has finished or been
	/// stopped.
	/// </summary>
	public void OnClick() {
		if (page1.activeSelf) {
			page1.SetActive (false);
			page2.SetActive (true);
		} else if (!stopAnimation) {
			stopAnimation = true;
		} else {
			gameObject.SetActive (false);
			HOGame.ContinueAfterGame ();
		}
	}
}
