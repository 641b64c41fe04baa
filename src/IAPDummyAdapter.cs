/*
 * Implements IStoresMethod with no store behind it: it always reports not connected, and
 * connecting or restoring only writes a log line.
 */
using UnityEngine;

public class IAPDummyAdapter : MonoBehaviour, IStoresMethod
{
    public bool p_IsConnected { get { return false; } }
    public void RestorePurchases()
    {
        Debug.Log("IAPDummyAdapter Dummy Restore purchase");
    }

    public void ConnectToStore()
    {
        Debug.Log("IAPDummyAdapter Dummy Connect");
    }
}
