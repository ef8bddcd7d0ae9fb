/*
 * Highlights a bottom-bar tab in bold with the active color when its page is the one being shown.
 */
using UnityEngine;
using UnityEngine.UI;

public class LabPageChange : MonoBehaviour
{
    public Text pageName;
    public ELabPage page;
    public Color colorInactive = Color.black;
    public Color colorActive = Color.white;

    public void OnChange(ELabPage p)
    {
        pageName.color = ((page == p) ? colorActive : colorInactive);
        pageName.fontStyle = ((page == p) ? FontStyle.Bold : FontStyle.Normal);
    }
}
