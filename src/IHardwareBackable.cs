/*
 * Implemented by objects that react to a hardware back action.
 */
using UnityEngine;

public interface IHardwareBackable
{
    void HardwareBackAction(); 
}
