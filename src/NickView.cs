/*
 * Shows Settings.playerName on this object's Text, refreshing on enable and whenever Settings
 * notifies its listeners, until the object is disabled.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class NickView : MonoBehaviour, IRefreshable
{
    Text nick;
    private void OnEnable()
    {
        if (nick == null)
        {
            nick = GetComponent<Text>();
        }

        Settings.RegisterListener(this);

        Refresh();
    }

    private void OnDisable()
    {
        Settings.DeregisterListener(this);
    }

    public void Refresh()
    {
        nick.text = Settings.playerName;
    }
}
