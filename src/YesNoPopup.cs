/// <summary>
/// Asks to confirm: yes runs the action, no closes without it.
/// </summary>
public class YesNoPopup : ActionPopup {

    public void Yes() {
        TakeAction();
    }

    public void No() {
        Close();
    }
}
