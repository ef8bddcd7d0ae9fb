/*
 * Drives one location tile in the lab UI and starts a hidden-object game from it. Setup fills the
 * tile from LocationList or hides it for an unknown id; a first click broadcasts through a static
 * event so only the clicked tile shows its play overlay, and a second click spends energy and asks
 * for confirmation. Confirming loads the location scene additively, sets up HOGame and subscribes
 * to its points and end events; points update the location, XP, money and stars, and the end
 * clears the room and returns to LabUI. Refresh re-runs Setup with the stored id.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;
using System.Collections;
using System.Collections.Generic;
using MIVEFEN.F260.Utils;
using System.Linq;
using MIVEFEN.F260.i18n;

public class LocationView : MonoBehaviour, IRefreshable {

    public Image previewRend;
    public Text locName;
    public GameObject lockObject;
    public GameObject starsObj;
    public Image[] stars;
    public GameObject playOverlay;
    public Text energyAmount;
    public Text pointsToNextStarMessage;
    public SimpleToastListener toastListener;

    public Text starsText;

    public Color starColorLow;
    public Color starColorFull;

    private Location locationCache;
    private string id;
    private bool isStarting;
    string clearId;
    /// <summary>
    /// Shared by every tile; a tile receives it only while enabled.
    /// </summary>
    private static event Action<LocationView> showPlayOverlay;

    #region unityfun
    void OnEnable() {
        LocationView.showPlayOverlay += this.onPlayOverlay;
        Settings.RegisterListener(this);
    }

    void OnDisable() {
        LocationView.showPlayOverlay -= this.onPlayOverlay;
        Settings.DeregisterListener(this);
    }
    #endregion

    /// <summary>
    /// Called by Settings after registration in OnEnable.
    /// </summary>
    public void Refresh() {
        Setup(id);
    }

    #region st00pid_methods
    /// <summary>
    /// Fill is stars minus the star index, clamped to 0..1, or 1 at the location's maximum; Setup
    /// passes floor(stars) into slot 0, so 2.4 stars fills the single image to 0.4.
    /// </summary>
    private void SetStar(int star, int starObj = -1) {
        if (starObj == -1) {
            starObj = star;
        }

        float filled = Mathf.Clamp01(locationCache.stars - star);
        if (StarMapper.getMaxStarsFor(id) == locationCache.stars) {
            filled = 1f;
        }

        stars[starObj].fillAmount = filled;
        stars[starObj].color = Color.Lerp(starColorLow, starColorFull, filled);
    }
    #endregion

    #region setup_methods
    public void Setup(string id) {
        this.id = id;
        isStarting = false;
        // A null, empty or unknown id hides the whole tile.
        if( !string.IsNullOrEmpty(id) && LocationList.locations.ContainsKey(id) ) {

            starsObj.SetActive(true);
            locName.gameObject.SetActive(true);

            Debug.Log("id=" + id);
            toastListener.interestingToasts = new List<string>();
            // The list is replaced on each Setup so the listener follows only this location's key,
            // the same key dropped when the game starts.
            toastListener.interestingToasts.Add("hidden_objects." + id);

            locationCache = LocationList.locations[id];

            previewRend.sprite = locationCache.preview;

            SetStar(Mathf.FloorToInt(locationCache.stars), 0);
            starsText.text = string.Format("{0}/{1}", Mathf.FloorToInt(locationCache.stars), StarMapper.getMaxStarsFor(id));

            energyAmount.text = "" + locationCache.energyRequired;
            pointsToNextStarMessage.text = string.Format(LocalizedText.GetKey("fmt_points_to_next_star"), locationCache.pointsToNextStar);
            playOverlay.SetActive(false);
            
            // Locked tiles hide the stars and name, showing only the lock.
            if ( locationCache.isLocked ) {
                Debug.Log("Location locked!");
                lockObject.SetActive(true);
                starsObj.SetActive(false);
                locName.text = string.Empty;
            } else {
                Debug.Log("Location unlocked!");
                lockObject.SetActive(false);
                starsObj.SetActive(true);
                locName.text = locationCache.name;
            }

            gameObject.SetActive(true);
        } else {
            gameObject.SetActive(false);
        }
    }
    #endregion

    /// <summary>
    /// Destroys the current EventSystem, waits a frame, loads the scene additively and makes it
    /// active, runs the callback a frame later, then unloads LabUI.
    /// </summary>
    IEnumerator LoadAndContinue(string name, Action callback ) {
        Destroy(EventSystem.current.gameObject);
        yield return null;

        var loading = SceneManager.LoadSceneAsync(name, LoadSceneMode.Additive);
        yield return loading;

        SceneManager.SetActiveScene(SceneManager.GetSceneByName(name));
        yield return null;

        if (callback != null)
            callback.Invoke();

        yield return null;

        SceneManager.UnloadScene("LabUI");
    }

    #region ui_methods
    public void ButtonClick() {
        if (locationCache.isLocked)
            return;

        if (playOverlay.activeSelf) {
            StartGame();
        } else {
            // This tile is subscribed while enabled, so the event has at least this handler.
            LocationView.showPlayOverlay(this);
        }
    }

    public void onPlayOverlay(LocationView showFor) {
        // Other tiles bring back their stars and name unless locked; the chosen tile hides them
        // under its overlay.
        starsObj.SetActive(!locationCache.isLocked && showFor != this);
        locName.gameObject.SetActive(!locationCache.isLocked && showFor != this);
        playOverlay.SetActive(showFor == this);
    }

    public void StartGame() {
        // Blocks a second start while the play popup is open; reset by CancelGame or Setup.
        if (isStarting)
            return;

        if (!locationCache.isLocked) {
            // Energy is taken when the popup opens, before the player confirms.
            if (Player.energyController.TryUseEnergy(locationCache.energyRequired)) {
                isStarting = true;
                PopupController.ShowPlayPopup(StartHOGameInner);
            } else {
                // The popup gets StartGame as its retry action.
                PopupController.ShowNotEnoughEnergyPopup(this.StartGame);
            }
        } else {
            Debug.LogWarning("Not starting, since this game is locked.");
        }
    }

    public void CancelGame() {
        isStarting = false;
    }

    void StartHOGameInner() {
        PersistentAnchor.StartCoroutineOnAnchor(
            LoadAndContinue(
                id,
                () => {
                    ToastManager.Drop("hidden_objects." + id);
                    Debug.Log("starting game...");

                    string ciid = ScenarioItemsManager.GetNext(ScenarioController.GetCurrentScenarioId()).id ?? String.Empty;
                    clearId = ciid;

                    var ca = ScenarioController.GetCurrentAction();

                    // Unless the current scenario action is hidden objects in this location, an
                    // empty id list is passed; otherwise the stored ids are split on commas, so
                    // "a,b" gives two entries.
                    bool clearAll = ca.type != SCAction.Type.HiddenObjects || ca.param1 != id;

                    var ids = clearAll ? new string[0] : ciid.Split(',');

                    HOGame.Setup(HintMapper.map(Mathf.FloorToInt(Player.level)), 
                        new List<string>(ids),
                        ScenarioListManager.GetTopLocationFor(ScenarioListManager.getCurrentScenarioId()).GetObjectsToFind()
                        );
                    // Both handlers are removed in HOGameEnd so a finished game stops calling into
                    // this tile.
                    HOGame.gameEndEvent += HOGameEnd;
                    HOGame.addPointsEvent += AddPoints;
                    HOGame.StartGame(id);
                }
            )
        );
    }

    void HOGameEnd(HOResult res) {
        HOGame.gameEndEvent -= HOGameEnd;
        HOGame.addPointsEvent -= AddPoints;

        // Hands the item ids stored at game start to Global.ClearRoom, then forgets them.
        Global.ClearRoom(id, clearId);
        clearId = null;
        

        SceneManager.LoadScene("LabUI");
        SceneManager.UnloadScene(id);

        Resources.UnloadUnusedAssets();
    }

    void AddPoints(HOResult res) {

        int startStars = Mathf.FloorToInt(locationCache.stars);

        // A penalty larger than the score gives 0 rather than a loss: score 120, penalty 30 gives
        // 90.
        int points = Mathf.Max(0, res.score - res.penalty);

        locationCache.AddPoints(points);
        Player.AddXP( points );
        Player.AddMoney(HOCoinsMapper.map(points));
        int endStars = Mathf.FloorToInt(locationCache.stars);

        // New stars are counted from floored values: going from 1.8 to 2.3 stars awards one.
        int diffStars = endStars - startStars;
        if( diffStars > 0 ) {
            Debug.Log("Got " + diffStars + " new stars" );
            Player.AddStars(diffStars);
        }
    }
#endregion

}
