/*
 * A dialog view with image slots for evidence items. Each slot in items pairs with the background
 * at the same index in evidenceBGs. A slot is shown with a white colour and its background
 * enabled, and hidden with a clear colour and its background disabled. While enabled, the view
 * takes the hardware back button, which skips the dialog, and it hides the back arrow on the first
 * line.
 */
using System.Collections.Generic;
using MIVEFEN.F260.Dialog;
using UnityEngine;
using UnityEngine.UI;

public class DialogViewWithItems : SimpleDialogView, IHardwareBackable
{
    public Image[] evidenceBGs;
    public Image[] items;

    public GameObject backArrow;
    public GameObject nextArrow;

    protected virtual void OnEnable()
    {
        HardwareBackHandler.Register(this);
    }

    protected virtual void OnDisable()
    {
        HardwareBackHandler.Deregister(this);
    }

    public void HardwareBackAction()
    {
        Skip();
    }

    public virtual void ClearItems()
    {
        // The loop runs over items but also indexes evidenceBGs, so both arrays need the same
        // length.
        for (int i = 0; i < items.Length; i++)
        {
            items[i].sprite = null;
            items[i].color = Color.clear;
            evidenceBGs[i].enabled = false;
        }
    }

    public virtual void SetItems(List<Sprite> items)
    {
        // All slots are hidden first, then the first items.Count are filled, so the list may not
        // be longer than the slots. A null sprite is logged but its slot is still shown white.
        for (int i = 0; i < evidenceBGs.Length; i++)
        {
            evidenceBGs[i].enabled = false;
            this.items[i].color = Color.clear;
        }

        for (int i = 0; i < items.Count; i++)
        {
            if (items[i] == null)
                Debug.LogWarning("provided null sprite!");

            this.items[i].sprite = items[i];
            this.items[i].color = Color.white;
            evidenceBGs[i].enabled = true;
        }
    }

    /// <summary>
    /// Only the image is shown; its background stays as it was.
    /// </summary>
    public virtual void SetItem(int index, Sprite sprite)
    {
        if (index < items.Length)
        {
            items[index].sprite = sprite;
            items[index].color = Color.white;
        }
        else
        {
            Debug.LogError("Not enough placeholders for index " + index);
        }
    }

    public override void DisplayLine(DialogLine line)
    {
        if (controller.isFirstLine())
        {
            backArrow.SetActive(false);
        }
        else
        {
            backArrow.SetActive(true);
        }

        // Before each line, slots with no sprite are hidden along with their backgrounds.
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].sprite == null)
            {
                items[i].color = Color.clear;
                evidenceBGs[i].enabled = false;
            }
        }
        base.DisplayLine(line);
    }
}
