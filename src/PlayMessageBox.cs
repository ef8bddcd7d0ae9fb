using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The map's box for one case, with its name and whether it is locked. Its play button is wired to
/// the case's ScenarioSelectButton.ShowLocations and only reacts while the case is unlocked.
/// </summary>
public class PlayMessageBox : MonoBehaviour, IHardwareBackable {
    public Text caseNameText;
    public GameObject lockedObject;
    public Button playButton;

    public void Setup(string caseName, bool locked) {
        caseNameText.text = caseName;
        if (lockedObject != null) {
            lockedObject.SetActive(locked);
        }
        if (playButton != null) {
            playButton.interactable = !locked;
        }
    }

    public void Show() {
        gameObject.SetActive(true);
    }

    public void Close() {
        gameObject.SetActive(false);
    }

    void OnEnable() {
        HardwareBackHandler.Register(this);
    }

    void OnDisable() {
        HardwareBackHandler.Deregister(this);
    }

    public void HardwareBackAction() {
        Close();
    }
}
