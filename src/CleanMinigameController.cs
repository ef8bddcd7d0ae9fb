/*
 * Runs a timed scratch-off minigame in which dragging the mouse erases alpha from a copy of the
 * foreground texture, revealing the background and an evidence sprite. Setup loads the textures
 * and sprite and stores the end callback, StartGame turns on Update, and Update counts the timer
 * down, stamps the brush along the drag path and periodically uploads the texture and measures its
 * average alpha. Dropping below alphaThreshold leads to MinigameFinished, rewards and, two seconds
 * later, the end popup; running out of time leads to GameOver and a try-again popup. Awake stores
 * one instance in a static field.
 */
using UnityEngine;
using System.Collections;
using System;
using UnityEngine.SceneManagement;

#region setup_related
public sealed class CleanMinigameController : MonoBehaviour {

    // Singleton
    static CleanMinigameController _instance;
    public static CleanMinigameController instance { get { return _instance; } }

    /// <summary>
    /// Prefix under Resources for background textures named in the setup data.
    /// </summary>
    const string BG_FOLDER = "minigame_bg/";
    const float GAME_TIME = 30f;

    // Stored layers
    public Camera _CMGCamera;
    /// <summary>
    /// Brush mask: its pixels are cached in paintColors, its size sets both the erased block size
    /// and the step between raycasts along a drag.
    /// </summary>
    public Texture2D alphaTexture;
    public LayerMask clean_layer_mask;


    public Renderer bg;
    public Renderer fg;

    public SpriteRenderer item;

    public GameObject winFX;

    /// <summary>
    /// Instantiated copy of the foreground asset so erasing never touches the loaded resource; it
    /// is also the fg material texture, so changes show once Apply runs.
    /// </summary>
    private Texture2D hitTexture;

    // User input
    Vector3 prevPoint;
    /// <summary>
    /// Set when any block was erased since the last Apply; cleared when Apply runs.
    /// </summary>
    bool updateTex;
    /// <summary>
    /// Scratch buffer for the block read from hitTexture, edited and written back each stamp.
    /// </summary>
    Color[] paintColorsTemp;
    /// <summary>
    /// Brush alphas in the same row-major order as a GetPixels block of brush size, so index j
    /// lines up with paintColorsTemp[j].
    /// </summary>
    Color[] paintColors;

    /// <summary>
    /// Time.time of the last Apply, used with timeWait to throttle uploads and alpha scans.
    /// </summary>
    float time;

    // Paint control
    public float alphaThreshold = 30;
    /// <summary>
    /// Minimum seconds between texture uploads and win checks while drawing.
    /// </summary>
    public float timeWait = 0.1f;

    /// <summary>
    /// Update does nothing while false; set by StartGame and cleared by both end paths.
    /// </summary>
    bool gameInProgress;

    System.Action endCallback;

    Sprite evidenceSprite;
    string evidence_id;
    /// <summary>
    /// Seconds left; set to GAME_TIME only in Awake, and passed as the result time on a win.
    /// </summary>
    float gameTimer;

    public MinigameTimerView gameTimerView;

    /// <summary>
    /// Only enables Update, so Setup must already have provided hitTexture.
    /// </summary>
    public void StartGame() {
        gameInProgress = true;
    }

    /// <summary>
    /// The evidence sprite name doubles as the load path suffix and the evidence id in the results.
    /// </summary>
    public void Setup(CMGSetupData setupData) {

        Debug.Log(setupData);

        endCallback = setupData.gameEndCallback;
        evidence_id = setupData.evidenceSprite;
        evidenceSprite = Resources.Load<Sprite>("Scenario/ItemImages/" + setupData.evidenceSprite);
        bg.material.mainTexture = Resources.Load<Texture2D>(BG_FOLDER + setupData.bg);
        fg.material.mainTexture = hitTexture = Instantiate( Resources.Load<Texture2D>("CleanMinigame/" + setupData.fg));
        item.sprite = evidenceSprite;
    }

    // Use this for initialization
    void Awake() {

        // A second instance removes only this component, not its GameObject, and skips the rest of
        // the initialisation.
        if (_instance != null) {
            Debug.LogError("Another instance of " + this.GetType() + " already present!");
            Destroy(this);
            return;
        }

        _instance = this;

        gameTimer = GAME_TIME;
        gameTimerView.Set(0, 0);

        // Read once here; alphaTexture must be CPU-readable.
        paintColors = alphaTexture.GetPixels();
    }

#endregion

    // Update is called once per frame
    void Update() {
        if (!gameInProgress)
            return;

        gameTimer -= Time.deltaTime;


        // Once time runs out the view is set to (0, GAME_TIME), GameOver clears gameInProgress,
        // and later frames return early.
        if( gameTimer < 0 ) {
            gameTimerView.Set(0, GAME_TIME);
            GameOver();
            return;
        }

        gameTimerView.Set(gameTimer, GAME_TIME);

        // A stationary mouse skips both painting and the prevPoint update.
        if (Input.mousePosition == prevPoint)
            return;

        if (Input.GetMouseButton(0)) {

            float prevX = prevPoint.x;
            float newX = Input.mousePosition.x;

            float prevY = prevPoint.y;
            float newY = Input.mousePosition.y;

            Vector3 dirVector = new Vector3(newX - prevX, newY - prevY, 0);

            // Steps are the drag length over a quarter of the brush width (integer division),
            // rounded up; with a 64 px brush and a 40 px drag, 40/16 = 2.5 gives 3, and the
            // inclusive loop samples 4 points at 0, 16, 32 and 48 px.
            int ray_no = Mathf.CeilToInt(dirVector.magnitude / (alphaTexture.width / 4));

            dirVector.Normalize();
            dirVector *= (alphaTexture.width / 4);




            // Starts at i = 0, so prevPoint itself is always stamped; since prevPoint follows the
            // mouse even without the button, a stroke starts from the previous frame's position.
            for (int i = 0; i <= ray_no; ++i) {


                Ray ray = _CMGCamera.ScreenPointToRay(prevPoint +  i * dirVector);

                RaycastHit hit;
                // Needs a collider within 2 units on clean_layer_mask that reports textureCoord.
                if (Physics.Raycast(ray, out hit, 2, (int)clean_layer_mask)) {
                    var x = (int)(hit.textureCoord.x * hitTexture.width);
                    // Centre is clamped so the brush block stays inside the texture: with a 512 px
                    // texture and a 64 px brush, x stays within 32..480, so a hit at u = 0.01 (x =
                    // 5) becomes 32 and the block starts at 0.
                    x = (int)Mathf.Clamp(x, alphaTexture.width * 0.5f, hitTexture.width - alphaTexture.width * 0.5f);
                    var y = (int)(hit.textureCoord.y * hitTexture.height);
                    y = (int)Mathf.Clamp(y, alphaTexture.height * 0.5f, hitTexture.height - alphaTexture.height * 0.5f);

                    paintColorsTemp = hitTexture.GetPixels(
                        (int)(x - alphaTexture.width * 0.5f),
                        (int)(y - alphaTexture.height * 0.5f),
                        alphaTexture.width,
                        alphaTexture.height
                        );
                    for (int j = 0; j < paintColorsTemp.Length; ++j) {
                        // Subtracts each brush alpha from the matching pixel, so opaque brush
                        // pixels erase fully in one stamp.
                        paintColorsTemp[j].a -= paintColors[j].a;
                    }
                    hitTexture.SetPixels(
                        (int)(x - alphaTexture.width * 0.5f),
                        (int)(y - alphaTexture.height * 0.5f),
                        alphaTexture.width,
                        alphaTexture.height,
                        paintColorsTemp);
                    updateTex = true;
                } else {
                    Debug.LogWarning("Raycast missed!");
                }
            }

            // Upload and full-texture scan run at most once per timeWait seconds, and only in
            // frames where the mouse moves with the button held; with 0.1 that is about ten checks
            // per second.
            if (updateTex && time + timeWait < Time.time) {
                updateTex = false;
                time = Time.time;
                hitTexture.Apply();
                // CalculateAlpha works on the 0–255 byte scale, so the default 30 means roughly
                // 12% average opacity left.
                if (CalculateAlpha(hitTexture) < alphaThreshold) {
                    MinigameFinished();
                }
            }
        } 

        // Updated every frame the mouse moves, held or not.
        prevPoint = Input.mousePosition;
    }

    /// <summary>
    /// Averages the alpha byte of every pixel: four pixels at 255, 255, 0, 0 give 127.5.
    /// </summary>
    float CalculateAlpha(Texture2D texture) {
        Color32[] val = texture.GetPixels32();
        float outVal = 0.0f;
        for (int i = 0; i < val.Length; ++i) {
            outVal += val[i].a;
        }
        outVal /= val.Length;
        return outVal;
    }

    #region minigame_end
    /// <summary>
    /// Clears the flag first so Update stops, then advances the scenario, grants rewards from the
    /// remaining time and starts the effect.
    /// </summary>
    private void MinigameFinished() {
        gameInProgress = false;

        ScenarioController.Progress(false);
        MinigameResults results = new MinigameResults( gameTimer, evidence_id );
        MinigameCommon.AddMinigameReward( results );

        StartCoroutine(WaitForFX(results));
    }

    IEnumerator WaitForFX(MinigameResults results) {
        AudioManager.instance.PlayMinigameCompleted();
        winFX.SetActive(true);
        yield return new WaitForSeconds(2.0f);

        // The callback is taken out of the field so it is handed to the popup just once.
        var cb = endCallback;
        endCallback = null;
        
        PopupController.MinigameEndPopup(results, cb );
    }
    #endregion

    void GameOver() {
        gameInProgress = false;
        // The lambda reads endCallback when the popup calls it, not when GameOver runs.
        PopupController.ShowMinigameTryAgainPopup(() => {
            if (endCallback != null) {
                endCallback();
            }
        });
    }
}
