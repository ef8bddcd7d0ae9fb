/*
 * Drives the view of a minigame scene and keeps a single instance. Setup loads the background and
 * evidence sprites from Resources and scatters one item per listed sprite name. StartTimerView
 * arms a countdown that Update starts on the next frame and then ticks down every frame.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class FMGView : MonoBehaviour
{
    private const string BG_FOLDER = "minigame_bg/";

    private static FMGView _instance;
    public static FMGView instance { get { return _instance; } }

    public Image bg;
    public Image evidence;
    public GameObject itemPrefab;
    public Transform itemsAnchor;
    public RectTransform canvas;
    public MinigameTimerView timerView;
    public GameObject winFX;

    private float timerTotal;
    private float timer;
    private bool timerRunning;
    private bool timerStartTrigger;

    void Awake()
    {
        // A second instance removes only this component and leaves the first one as instance.
        if (_instance != null)
        {
            Debug.LogError("FMGView instance already present!");
            Destroy(this);
            return;
        }

        _instance = this;
    }

    public void StartTimerView(float time)
    {
        // Update picks up the trigger on the next frame and sets timerRunning.
        timer = timerTotal = time;
        timerView.Set(time, time);
        timerStartTrigger = true;
    }

    public void Setup(FMGSetupData data)
    {
        // Stops any running countdown and blanks the timer display before the new scene loads.
        timerRunning = false;
        timerStartTrigger = false;
        timerView.Set(0f, 0f);

        bg.sprite = Resources.Load<Sprite>(BG_FOLDER + data.bg);
        evidence.sprite = Resources.Load<Sprite>("Scenario/ItemImages/" + data.evidence);
        evidence.SetNativeSize();

        // itemSet is a comma-separated list of sprite names; each name spawns one item, even when
        // its sprite fails to load.
        var spriteNames = data.itemSet.Split(new char[] { ',' });
        var sprites = new Sprite[spriteNames.Length];
        for (int i = 0; i < spriteNames.Length; i++)
        {
            sprites[i] = Resources.Load<Sprite>("Scenario/ItemImages/" + spriteNames[i]);
        }

        for (int i = 0; i < sprites.Length; i++)
        {
            var newItem = Instantiate(itemPrefab);
            var fmgItemCtrl = newItem.GetComponent<FMGItemController>();
            if (fmgItemCtrl == null)
            {
                throw new Exception("Item prefab has no FGMItemController component!");
            }

            // Random fractions from 0.3 to 0.7 of a 1920 by 1080 area, so draws of 0.5 and 0.5
            // place the item at (960, 540).
            var pos = new Vector3(UnityEngine.Random.Range(0.3f, 0.7f) * 1920f, UnityEngine.Random.Range(0.3f, 0.7f) * 1080f, 0f);
            newItem.transform.SetParent(itemsAnchor);
            (newItem.transform as RectTransform).anchoredPosition = pos;
            // Scale is reset after parenting so that each item keeps unit scale under the anchor.
            newItem.transform.localScale = Vector3.one;

            if (sprites[i] != null)
            {
                fmgItemCtrl.SetSprite(sprites[i]);
            }
            else
            {
                Debug.LogError("Sprite null for " + spriteNames[i]);
            }
        }
    }

    // Update is called once per frame
    void Update()
    {
        if (!timerRunning && timerStartTrigger)
        {
            timerStartTrigger = false;
            timerRunning = true;
        }
        else if (timerRunning)
        {
            // The display shows the time before this frame's deltaTime is subtracted; the
            // countdown keeps running below zero until Setup clears timerRunning.
            timerView.Set(timer, timerTotal);
            timer -= Time.deltaTime;
        }
    }

    public void ShowWinFX()
    {
        winFX.SetActive(true);
    }
}
