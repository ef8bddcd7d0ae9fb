/*
 * Presents the scenario's current action as a localized prompt with one matching picture, and
 * turns a click into navigation to the lab page where that action is carried out. Refresh picks
 * the text, shows exactly one of the four images for each handled action type and records the
 * target page in redirectTo. ButtonClick later opens that page and closes the tablet, so it only
 * matches what is shown after Refresh has run.
 */
using System.Collections.Generic;
using System.Linq;
using MIVEFEN.F260.i18n;
using UI = UnityEngine.UI;
using UnityEngine;

public class CurrentStepView : MonoBehaviour, IRefreshable
{
    [System.Serializable]
    public class AvatarIdMapNode
    {
        public string id;
        public Sprite avatar;
    }

    public List<AvatarIdMapNode> characters;

    public TabletView tablet;

    public UI.Image img_ho;
    public UI.Image img_item;
    public UI.Image img_person;
    public UI.Image img_interrogate;
    public UI.Text txt;

    /// <summary>
    /// Written by Refresh and read by ButtonClick. It holds the enum's default value until a
    /// handled action has been shown.
    /// </summary>
    private ELabPage redirectTo;

    private void OnEnable()
    {
        Refresh();
    }

    public void Refresh()
    {
        SCAction lastAction = ScenarioController.GetCurrentAction();

        Debug.Log(lastAction);

        // Action types other than these four fall through untouched, leaving the previous text,
        // images and redirectTo in place.
        switch (lastAction.type)
        {
            case SCAction.Type.HiddenObjects:
                txt.text = LocalizedText.GetKey("action_hidden_objects");
                // param1 names the asset under Locations/preview. Resources.Load returns null when
                // no such sprite exists, which leaves the image empty.
                img_ho.sprite = Resources.Load<Sprite>("Locations/preview/" + lastAction.param1);
                img_ho.enabled = true;
                img_item.enabled = false;
                img_person.enabled = false;
                img_interrogate.enabled = false;
                redirectTo = ELabPage.Scenes;
                break;
            case SCAction.Type.Investigate:
                SCItem it = AnalyzeItemHelper.GetAnalyzedItem();
                // The prompt switches to the result text once the analyzed item has already been
                // examined.
                txt.text = LocalizedText.GetKey(it.alreadyExamined ? "action_investigate_result" : "action_investigate");
                img_item.sprite = Resources.Load<Sprite>("Scenario/ItemImages/" + lastAction.param1);
                img_ho.enabled = false;
                img_item.enabled = true;
                img_person.enabled = false;
                img_interrogate.enabled = false;
                redirectTo = ELabPage.AnalyzeList;
                break;
            case SCAction.Type.Interrogate:
                txt.text = LocalizedText.GetKey("action_interrogate");
                // param1 is matched against the ids in characters, and no match leaves a null
                // sprite.
                img_person.sprite = characters.Where(ch => ch.id == lastAction.param1).Select(ch => ch.avatar).FirstOrDefault();
                img_ho.enabled = false;
                img_item.enabled = false;
                img_person.enabled = true;
                img_interrogate.enabled = false;
                redirectTo = ELabPage.Suspects;
                break;
            case SCAction.Type.IndicateCulprit:
                txt.text = LocalizedText.GetKey("action_indicate_culprit");
                img_ho.enabled = false;
                img_item.enabled = false;
                img_person.enabled = false;
                img_interrogate.enabled = true;
                redirectTo = ELabPage.IndicateCulprit;
                break;
        }
    }

    public void ButtonClick()
    {
        LabMenu.instance.ShowPage(redirectTo);
        tablet.Close();
    }
}
