/*
 * Contract for objects that respond to a click through a parameterless Click.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public interface IClickable {
    void Click();
}
