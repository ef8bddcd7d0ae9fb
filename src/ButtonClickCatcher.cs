/*
 * Turns the first touch on the menu map into scrolling and taps. A press starts a scroll through
 * MenuMapController, and a held drag scrolls by the total offset from the press point. A release
 * ends the scroll, and if the touch was short and still, it raycasts into the UI layer to click
 * IClickable components. Nothing runs while MenuMapController has input disabled, when no
 * EventSystem exists, when no finger is down, or when the finger is over a UI element.
 */
using UnityEngine;

public class ButtonClickCatcher : MonoBehaviour
{
    private const int TOP_DEADZONE = 100;
    /// <summary>
    /// Read once when the class's statics are set up, so on a 1920-pixel screen drags scroll only
    /// between y 100 and 1820, and later screen size changes are not picked up.
    /// </summary>
    private static readonly int BOTTOM_DEADZONE = Screen.height - 100;

    private const float TIME_THRESHOLD = 0.3f;
    private const int DEADZONE = 10;
    private const int MAX_DEPTH = 10;

    public Camera uiCamera;
    public LayerMask uiLayer;

    private float touchStartTime;
    private Vector3 touchStartPos;

    void Update()
    {
        if (!MenuMapController.instance.inputEnabled) {
            return;
        }

        if (UnityEngine.EventSystems.EventSystem.current == null) {
            return;
        }

        if (Input.touchCount == 0)
        {
            return;
        }

        // check if a ui element has taken the input
        if (UnityEngine.EventSystems.EventSystem.current.IsPointerOverGameObject(Input.GetTouch(0).fingerId))
        {
            return;
        }

        if (Input.GetMouseButtonDown(0))
        {
            MenuMapController.instance.ScrollStartHandler();

            touchStartTime = Time.time;
            touchStartPos = Input.mousePosition;
        }
        else if (Input.GetMouseButtonUp(0))
        {
            MenuMapController.instance.ScrollEndHandler();

            RaycastHit hit;
            // Press at (200,400) and release at (206,408) after 0.2 s gives a distance of exactly
            // 10, which is not a tap.
            if (Time.time - touchStartTime < TIME_THRESHOLD &&
                Vector3.Distance(touchStartPos, Input.mousePosition) < DEADZONE &&
                Physics.Raycast(uiCamera.ScreenPointToRay(Input.mousePosition), out hit, MAX_DEPTH, uiLayer)) {
                Debug.Log("hit: " + hit.transform.gameObject.name + " [" + hit.transform.gameObject.GetInstanceID() + "]");

                // Every MonoBehaviour on the hit object that implements IClickable gets Click, not
                // just the first.
                var components = hit.transform.gameObject.GetComponents<MonoBehaviour>();
                for (int i = 0; i < components.Length; i++) {
                    if (components[i] is IClickable) {
                        (components[i] as IClickable).Click();
                    }
                }
            }
        }
        else if (Input.GetMouseButton(0))
        {
            // only process motion if the touch is in safe region
            if (Input.mousePosition.y > TOP_DEADZONE && Input.mousePosition.y < BOTTOM_DEADZONE) {
                MenuMapController.instance.Scroll(Input.mousePosition - touchStartPos);
            }
        }
    }
}
