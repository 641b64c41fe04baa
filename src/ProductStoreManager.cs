/*
 * Must share its GameObject with an IStoresMethod, which it asks to connect on Start; with none,
 * GetComponent returns null and Start throws. Successful purchases go only to
 * ProductManager.instance. Cancellations go to ProductManager first and then to
 * OnPurchaseCancelledEvent. Connect and restore results go only to their events.
 */
using System;
using UnityEngine;

/// <summary>
/// The store side of the purchases: the IStoresMethod on this GameObject reports here; purchases
/// go on to ProductManager, everything else to the events.
/// </summary>
public class ProductStoreManager : MonoBehaviour
{
    public StoreItem[] m_storeItems;
    /// <summary>
    /// These are public Action fields, so any code can assign or clear them; each is checked for
    /// null before it is raised.
    /// </summary>
    public Action OnConnectedToStoreEvent;
    public Action OnRestoreTransactionsFinishedEvent;
    public Action<string> OnRestoreTransactionsFailedEvent;
    public Action<string> OnPurchaseCancelledEvent;
    public Action<string> OnPurchaseEvent;

    void Start()
    {
        GetComponent<IStoresMethod>().ConnectToStore();
    }

    public void OnPurchaseSuccessful(StoreTransactionInfo info)
    {
        ProductManager.instance.AddPurchase(info.productIdentifier);
    }

    /// <summary>
    /// ProductManager hears of the cancellation before any listener does.
    /// </summary>
    public void OnPurchaseCancelled(string reason)
    {
        ProductManager.instance.PurchaseCancelled();
        if (OnPurchaseCancelledEvent != null)
            OnPurchaseCancelledEvent(reason);
    }

    public void OnConnectedToStore()
    {
        if (OnConnectedToStoreEvent != null)
            OnConnectedToStoreEvent();
    }

    public void OnRestoreTransactionsFailed(string reason)
    {
        if (OnRestoreTransactionsFailedEvent != null)
            OnRestoreTransactionsFailedEvent(reason);
    }

    public void OnRestoreTransactionsFinished()
    {
        if (OnRestoreTransactionsFinishedEvent != null)
            OnRestoreTransactionsFinishedEvent();
    }
}
