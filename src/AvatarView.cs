/*
 * Shows the current avatar sprite on this object's Image, drawing once on enable and again
 * whenever the skin manager notifies its listeners.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class AvatarView : MonoBehaviour, IRefreshable
{
    private void OnEnable()
    {
        Refresh();
        PlayerSkinManager.RegisterListener(this);
    }

    private void OnDisable()
    {
        PlayerSkinManager.DeregisterListener(this);
    }

    public void Refresh()
    {
        GetComponent<Image>().sprite = Player.GetSkinManager().avatar;
    }
}
