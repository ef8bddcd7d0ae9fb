/*
 * Receives a target given as a scenario id paired with an SCAction.
 */
using MIVEFEN.F260;
using UnityEngine;

public interface ITargetReceiver
{
    void SetTarget(string scenarioId, SCAction action);
}
