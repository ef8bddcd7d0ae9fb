/*
 * Callback that receives a purchase id and whether the purchase succeeded.
 */
using UnityEngine;

public interface IPurchaseProcessor{
    void PurchaseCompleted (string id, bool success);
}
