/*
 * Dialog navigation contract for stepping lines, backlog, skip, and first or last position checks.
 */
using UnityEngine;

public interface IDialogController
{
    void NextLine();

    void PrevLine();

    void Backlog();

    void Skip();

    bool isFirstLine();

    bool isLastLine();
}
