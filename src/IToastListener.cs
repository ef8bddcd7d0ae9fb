/*
 * Notified when a Toast is raised and again when it is dropped.
 */
using UnityEngine;

public interface IToastListener
{
    void OnRaise(Toast toast);
    void OnDrop(Toast toast);
}
