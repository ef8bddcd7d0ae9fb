/*
 * Shows one suspect on the interrogation page and sends clicks to that page. The public Setup
 * stores the parent and the indicate cost, then the private Setup re-reads the character for the
 * current scenario and sets icon, image, name, cost and button states. OnClick interrogates while
 * the page has no culprit and indicates the suspect once one is set.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class SuspectView : MonoBehaviour {

    public Image icon;
    public Image view;
    public Text suspectName;
    public Text interrogateCost;
    public Text suspectCost;
    public GameObject indicateCulpritButton;
    public GameObject interrogateButton;
    public GameObject reinterrogateButton;
    public GameObject notCulpritButton;

    private SCCharacter character;
    private InterrogateLabPage icParent;

    private void Setup(SCCharacter character, bool withCulprit = false) {

        // Button states come from this fresh lookup, while icon, image, name and cost come from
        // the passed character.
        var c = SCCharacterList.GetCharacter(ScenarioController.GetCurrentScenarioId(), character.id);
        this.character = c;

        if( icon != null ) {
            icon.sprite = SCCharacterList.GetIconFor(character);
        }
        if( view != null ) {
            view.sprite = SCCharacterList.GetImageFor(character);
        }
        if( suspectName != null ) {
            suspectName.text = character.name;
        }
        if( interrogateCost != null ) {
            interrogateCost.text = character.cost.ToString();
        }
        if (suspectCost != null && icParent != null) {
            suspectCost.text = InterrogateLabPage.indicateCost.ToString();
        }
        if (indicateCulpritButton != null) {
            indicateCulpritButton.SetActive( withCulprit );
        }

        // Interrogate shows before the first interrogation and re-interrogate after it, both only
        // when a dialog id exists.
        interrogateButton.SetActive(!c.interrogated && !String.IsNullOrEmpty(c.interrogateDialogId));
        reinterrogateButton.SetActive(c.interrogated && !String.IsNullOrEmpty(c.interrogateDialogId));
        // Overrides the withCulprit flag set above; the indicate button shows whenever any culprit
        // is set.
        indicateCulpritButton.SetActive(!String.IsNullOrEmpty(InterrogateLabPage.GetCulprit()));
        // Marks a suspect already accused wrongly.
        notCulpritButton.SetActive(c.wronglyAccused);
    }

    public void Setup(SCCharacter ch, InterrogateLabPage parent) {
        icParent = parent;
        Debug.Log("setup: " + ch + "; cost: " + InterrogateLabPage.indicateCost );
        if (suspectCost != null && icParent != null) {
            suspectCost.text = InterrogateLabPage.indicateCost.ToString();
        }
        Setup(ch);
    }

    public void OnClick() {
        if (String.IsNullOrEmpty(InterrogateLabPage.GetCulprit())) {
            // icParent is set only by the public Setup, which must run before clicks arrive.
            icParent.Interrogate(character);
        } else {
            icParent.Indicate(character);
        }
    }

    public void InterrogateAgainClick() {
        // Interrogates again whether or not a culprit is set.
        icParent.Interrogate(character);
    }

}
