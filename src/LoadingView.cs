/*
 * A loading bar view. The enabled instance is published in the static instance field. SetProgress
 * sets the fill from 0 to 1 and an optional percentage label, e.g. 0.456 shows "46 %".
 */
using UnityEngine;
using UnityEngine.UI;

public class LoadingView : MonoBehaviour
{
    public static LoadingView instance;

    public Image progressImage;
    public Text progressText;

    public void SetProgress(float progress)
    {
        progressImage.fillAmount = progress;
        if (progressText != null)
            progressText.text = (progress * 100).ToString("#0") + " %";
    }

    void OnEnable()
    {
        instance = this;
    }

    void OnDisable()
    {
        instance = null;
    }
}
