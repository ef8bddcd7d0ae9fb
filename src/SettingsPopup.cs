using UnityEngine;

/// <summary>
/// The settings popup's controls: language, music, sound, the name and e-mail form and the privacy
/// policy. Each change goes through Settings, which saves it and notifies its listeners.
/// </summary>
public class SettingsPopup : MonoBehaviour, IHardwareBackable
{
    private void OnEnable()
    {
        HardwareBackHandler.Register(this);
    }

    private void OnDisable()
    {
        HardwareBackHandler.Deregister(this);
    }

    public void HardwareBackAction()
    {
        Close();
    }

    public void Language(string code)
    {
        Settings.language = code;
    }

    public void Music(bool on)
    {
        Settings.musicOn = on;
    }

    public void Sound(bool on)
    {
        Settings.sfxOn = on;
    }

    public void ChangeName()
    {
        PopupController.ShowStartSetupPopup();
    }

    public void PrivacyPolicy()
    {
        Global.ShowPrivacyPolicy();
    }

    public void Close()
    {
        gameObject.SetActive(false);
    }
}
