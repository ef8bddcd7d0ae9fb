/*
 * Chapter-end variant of the play popup; it sets its message from the top location of the current
 * scenario before the base Show opens it.
 */
using MIVEFEN.F260.i18n;
using UnityEngine.UI;

public class ChapterEndPopup : PlayPopup {

    public Text message;

    public override void Show(System.Action buttonAction)
    {
        // Only School and Park have their own keys here; every other top location gets the default
        // key.
        switch (ScenarioListManager.GetTopLocationFor(ScenarioListManager.getCurrentScenarioId())) {
            case ETopLocation.School:
                message.text = LocalizedText.GetKey("ending_chapter_home");
                break;
            case ETopLocation.Park:
                message.text = LocalizedText.GetKey("ending_chapter_school");
                break;
            default:
                message.text = LocalizedText.GetKey("ending_chapter_park");
                break;
        }
        base.Show(buttonAction);
    }
}
