/*
 * Drives the scrollable, zoomable map camera of the main menu and the transitions out of it. A
 * drag is applied through Scroll against a reference x taken at drag start, and a smoothed speed
 * lets EaseC keep the camera coasting after release. ZoomIn and ZoomOut animate position and
 * orthographic size through one tracked Zoom coroutine and swap marker and overlay visibility.
 * Start sets the singleton, camera and current-scenario marker, then runs InitialPlayClick for
 * daily rewards and the new-building popup. ShowLocation leaves the map by loading a loader scene,
 * then LabUI additively, before handing the location ids to LocationListView.
 */
using System.Collections;
using System.Collections.Generic;
using SS = UnityEngine.SceneManagement.SceneManager;
using UE = UnityEngine.EventSystems;
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class MenuMapController : MonoBehaviour, IHardwareBackable
{

    public GameObject[] hideOnZoom;
    public float leftScrollLimit;
    public float rightScrollLimit;
    public GameObject bottomBar;
    public GameObject topBar;
    public GameObject locationCanvas;
    public GameObject mainCanvasUI;
    public GameObject initialScreen;
    public GameObject backButton;
    public LocationView[] locationPreviews;
    public GameObject schoolLockObject;
    public GameObject houseLockObject;
    public GameObject parkLockObject;
    public GameObject schoolTargetObject;
    public GameObject houseTargetObject;
    public GameObject parkTargetObject;
    public float baseCameraSize = 360f;
    public GameObject alreadyClearedButton;
    public LabBottomBar labMenu;

    /// <summary>
    /// Reference position for drags and the point ZoomOut returns to. It starts at Vector3.back,
    /// the same position Start gives the camera.
    /// </summary>
    private Vector3 scrollStartPos = Vector3.back;
    /// <summary>
    /// Per-call x change averaged during a drag, then used by EaseC as the starting inertia speed.
    /// </summary>
    private float lastSpeed;
    private ETopLocation currentTarget = ETopLocation.NoLocation;
    private List<ScenarioSelectButton> buttons = new List<ScenarioSelectButton>();

    private static MenuMapController _instance;
    /// <summary>
    /// Assigned only in Start, so callers such as LocationZoomButton see null before then.
    /// </summary>
    public static MenuMapController instance
    {
        get
        {
            return _instance;
        }
    }
    private Camera _cam;
    private Camera cam
    {
        get
        {
            if (_cam == null)
            {
                _cam = GetComponent<Camera>();
            }
            return _cam;
        }
    }

    private bool _isZoomed = false;
    public bool isZoomed
    {
        get
        {
            return _isZoomed;
        }
    }

    /// <summary>
    /// The running Zoom coroutine, kept so that a new zoom can stop the previous one instead of two
    /// animations fighting over the camera.
    /// </summary>
    private IEnumerator movementEnumerator;

    public bool inputEnabled = false;

    /// <summary>
    /// Fired and then cleared by ZoomOut, so each subscriber runs at most once.
    /// </summary>
    public event System.Action onZoomOut;

    void Start()
    {
        SS.SetActiveScene(UnityEngine.SceneManagement.SceneManager.GetSceneByName("MainUI"));
        AnalyticsManager.instance.ga.LogScreen("Map");

        _instance = this;
        cam.orthographicSize = baseCameraSize;
       transform.position = Vector3.back;
        var currentId = ScenarioController.GetCurrentScenarioId();
        SetTarget(ScenarioListManager.GetTopLocationFor(currentId), currentId);

        InitialPlayClick();
    }

    IEnumerator LoadLocationViewAndContinue(System.Action callback)
    {
        Destroy(UE.EventSystem.current.gameObject);
        // Order matters here: the loader scene replaces the map, and the loop waits until its
        // LoadingView exists before reporting any progress.
        SS.LoadScene("InBetweenLoader");

        while (LoadingView.instance == null)
        {
            yield return null;
        }

        LoadingView.instance.SetProgress(0f);

        var loading = SS.LoadSceneAsync("LabUI", UnityEngine.SceneManagement.LoadSceneMode.Additive);

        while (!loading.isDone)
        {
            yield return null;
            // Load progress is scaled into the range 0 to 0.95, so the bar reaches full only after
            // the load has completed.
            LoadingView.instance.SetProgress(0.95f * loading.progress);
        }
        LoadingView.instance.SetProgress(1f);
        
        SS.SetActiveScene(SS.GetSceneByName("LabUI"));
        // LabMenu and the callback run one frame after LabUI becomes active, and the loader scene
        // is unloaded one further frame after the callback.
        yield return null;
        if (LabMenu.instance != null)
        {
            LabMenu.instance.ShowPage(ELabPage.Scenes);
        }

        if (callback != null)
        {
            callback();
        }

        yield return null;
        SS.UnloadScene("InBetweenLoader");
    }

    public void RegisterButton(ScenarioSelectButton b)
    {
        if (!buttons.Contains(b))
        {
            buttons.Add(b);
        }
    }

    IEnumerator Zoom(Vector3 target, float targetSize)
    {
        // Each frame blends from the current state toward the target by 1 - t/0.3. At t = 0.15 the
        // camera moves halfway there, so the motion finishes in about 0.3 seconds and then snaps
        // to the exact target.
        float t = 0.3f;
        while (t > 0)
        {
            transform.position = Vector3.Lerp(target, transform.position, t / 0.3f);
            cam.orthographicSize = Mathf.Lerp(targetSize, cam.orthographicSize, t / 0.3f);
            yield return null;
            t -= Time.deltaTime;
        }
        transform.position = target;
        cam.orthographicSize = targetSize;
        movementEnumerator = null;
    }

    public void ZoomIn(Vector3 point, float size)
    {  
        _isZoomed = true;
        // Keeps the camera's own z so that only x and y move toward the clicked point.
        point.z = transform.position.z;
        if (movementEnumerator != null)
        {
            StopCoroutine(movementEnumerator);
        }
        StartCoroutine(movementEnumerator = Zoom(point, size));

        switch (currentTarget)
        {
            case ETopLocation.School:
                schoolTargetObject.SetActive(false);
                break;

            case ETopLocation.House:
                houseTargetObject.SetActive(false);
                break;

            case ETopLocation.Park:
                parkTargetObject.SetActive(false);
                break;
        }

        for (int i = 0; i < hideOnZoom.Length; i++)
        {
            hideOnZoom[i].SetActive(false);
        }

        backButton.SetActive(true);
    }

    public void ZoomOut()
    {
        _isZoomed = false;
        if (movementEnumerator != null)
        {
            StopCoroutine(movementEnumerator);
        }
        // Returns to the last unzoomed reference position, which ScrollRefPos does not update
        // while zoomed.
        StartCoroutine(movementEnumerator = Zoom(scrollStartPos, baseCameraSize));

        if (onZoomOut != null)
        {
            onZoomOut();
        }

        backButton.SetActive(false);
        HideLocation();

        // Cleared after firing so that each ZoomIn's subscribers run only once.
        onZoomOut = null;

        switch (currentTarget)
        {
            case ETopLocation.School:
                schoolTargetObject.SetActive(true);
                break;

            case ETopLocation.House:
                houseTargetObject.SetActive(true);
                break;

            case ETopLocation.Park:
                parkTargetObject.SetActive(true);
                break;
        }

        for (int i = 0; i < hideOnZoom.Length; i++)
        {
            hideOnZoom[i].SetActive(true);
        }
    }

    public void ScrollRefPos()
    {
        if (!isZoomed)
        {
            // Ignored while zoomed so that ZoomOut still returns to the pre-zoom position.
            scrollStartPos = transform.position;
        }
    }

    public void Scroll(Vector3 offset)
    {
        if (!isZoomed)
        {
            Vector3 pos = transform.position;
            // The offset is subtracted from the drag's start x and the result is clamped to the
            // limits. For example, start 100 and offset 30 give 70, which is then kept between
            // leftScrollLimit and rightScrollLimit.
            pos.x = Mathf.Max(Mathf.Min(scrollStartPos.x - offset.x, rightScrollLimit), leftScrollLimit);
            // Exponential average of the per-call x change. A steady change of 10 starting from a
            // speed of 0 gives 1, then 1.9, then 2.71, approaching 10.
            lastSpeed = lastSpeed * 0.9f + 0.1f * (pos.x - transform.position.x);
            transform.position = pos;
        }
    }

    public void ScrollStartHandler()
    {
        lastSpeed = 0;
        // Stops every coroutine on this component, including a running EaseC and any Zoom
        // animation, so the drag takes over the camera immediately.
        StopAllCoroutines();
        ScrollRefPos();
    }

    public void ScrollEndHandler()
    {
        ScrollRefPos();
        StartCoroutine(EaseC());
    }

    IEnumerator EaseC()
    {
        if (_isZoomed)
        {
            yield break;
        }

        // Coasting stops once speed falls to 1% of its release value; with a decay of 0.9 per
        // frame that takes 44 frames. A release speed of 0 makes both values 0, so the camera does
        // not move at all.
        float easeEndSpeed = Mathf.Abs(lastSpeed) * 0.01f;
        while (!isZoomed && Mathf.Abs(lastSpeed) > easeEndSpeed)
        {
            Vector3 pos = transform.position;
            pos.x = Mathf.Max(Mathf.Min(rightScrollLimit, pos.x + lastSpeed), leftScrollLimit);
            transform.position = pos;
            lastSpeed *= 0.9f;
            yield return null;
        }

        // Resets the drag reference to where coasting ended.
        ScrollRefPos();
        lastSpeed = 0;
    }

    public void SetTarget(ETopLocation topLevelTarget, string scenarioId)
    {
        currentTarget = topLevelTarget;
        // Park, House and School each show only their own marker, and any other value hides all
        // three.
        switch (topLevelTarget)
        {
            case ETopLocation.Park:
                parkTargetObject.SetActive(true);
                schoolTargetObject.SetActive(false);
                houseTargetObject.SetActive(false);
                break;

            case ETopLocation.House:
                parkTargetObject.SetActive(false);
                schoolTargetObject.SetActive(false);
                houseTargetObject.SetActive(true);
                break;

            case ETopLocation.School:
                parkTargetObject.SetActive(false);
                schoolTargetObject.SetActive(true);
                houseTargetObject.SetActive(false);
                break;

            default:
                parkTargetObject.SetActive(false);
                schoolTargetObject.SetActive(false);
                houseTargetObject.SetActive(false);
                break;
        }
    }

    public void SetLocked(ETopLocation topLevelTarget, bool locked)
    {
        // Values other than the three locations leave every lock object unchanged.
        switch (topLevelTarget)
        {
            case ETopLocation.Park:
                parkLockObject.SetActive(locked);
                break;

            case ETopLocation.House:
                houseLockObject.SetActive(locked);
                break;

            case ETopLocation.School:
                schoolLockObject.SetActive(locked);
                break;
        }
    }

    public void ShowLocation(List<string> locIds)
    {
        // Started through PersistentAnchor rather than this component, because LoadScene in single
        // mode unloads the map scene and would end a coroutine running on this object.
        PersistentAnchor.StartCoroutineOnAnchor(LoadLocationViewAndContinue(() =>
        {
            // The callback returns without doing anything if the lab scene has no
            // LocationListView.
            if(LocationListView.instance == null)
            {
                return;
            }
            LocationListView.instance.Setup(locIds);
        }));

    }

    public void HideLocation()
    {
        bottomBar.SetActive(false);
        topBar.SetActive(false);
    }

    public void InitialPlayClick()
    {

        bottomBar.SetActive(false);
        topBar.SetActive(false);
        mainCanvasUI.SetActive(true);
        inputEnabled = true;

        // A result.first of -1 means there is nothing to award. Otherwise every entry of
        // result.second is awarded and result.first is passed to the reward popup.
        var result = DailyRewardChecker.CheckReward();
        Debug.Log(result.first + "; " + result.second);
        if (result.first != -1)
        {
            for (int i = 0; i < result.second.Length; i++)
            {
                Global.Award(result.second[i]);
            }

            PopupController.ShowDailyRewardPopup(result.first);
        }

        if (ScenarioListManager.isNewBuilding())
        {
            StartCoroutine(NewBuildingPopupC());
        }
    }

    IEnumerator NewBuildingPopupC()
    {
        // Waits for the daily reward popup to close so the chapter-end popup does not open on top
        // of it.
        while (DailyRewardPopup.popupActive)
        {
            yield return null;
        }
        PopupController.ShowChapterEndPopup();
    }

    private void OnEnable()
    {
        HardwareBackHandler.Register(this);
    }

    private void OnDisable()
    {
        HardwareBackHandler.Deregister(this);
    }

    public void HardwareBackAction()
    {
        Debug.Log("Menu hardware back, from: " + StackTraceUtility.ExtractStackTrace());
        // Back while zoomed zooms out; otherwise it shows the exit prompt.
        if (isZoomed)
        {
            ZoomOut();
        }
        else
        {
            PopupController.ShowExitPopup();
        }
    }

    public void BackClick()
    {
        // Hands the on-screen back click to HardwareBackHandler.EscapePressed instead of acting on
        // this controller directly, so the outcome depends on what that call dispatches to.
        HardwareBackHandler.EscapePressed();
    }
}
