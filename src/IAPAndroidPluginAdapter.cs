/*
 * Connects ProductStoreManager to the Android billing client. Awake wires the manager's purchase
 * requests to the client and subscribes to the client's setup, product-details and purchase
 * callbacks. Start registers every store item id as a product. When billing setup succeeds, the
 * manager is told it is connected and product details are requested. When those details arrive,
 * every owned purchase is reported to the manager as successful and restore is then marked
 * finished. Purchase results become a StoreTransactionInfo on success or a cancellation message
 * otherwise.
 */
using UnityEngine;

public class IAPAndroidPluginAdapter : MonoBehaviour, IStoresMethod {

    /// <summary>
    /// Time of the last connect attempt made by the purchase handler; it limits those reconnects to
    /// one per 60 seconds.
    /// </summary>
    private float m_lastConnectTime;
    private ProductStoreManager m_storeManager;

    public bool p_IsConnected { get { Debug.Log("is connected to store " + AndroidInAppPurchaseManager.Client.IsConnected); return AndroidInAppPurchaseManager.Client.IsConnected; } }

    void Awake()
    {
        m_lastConnectTime = Time.time;
        m_storeManager = GetComponent<ProductStoreManager>();
        // A request that finds the client disconnected more than 60 s after the last attempt only
        // reconnects and does not purchase. Example: last attempt at t=10 and a request at t=75
        // leads to Connect, with the time set to 75. A second request at t=80, still disconnected,
        // calls Purchase anyway.
        m_storeManager.OnPurchaseEvent += (s) => 
            { 
                if (!p_IsConnected && m_lastConnectTime + 60 < Time.time)
                {
                    AndroidInAppPurchaseManager.Client.Connect();
                    m_lastConnectTime = Time.time;
                }
                else
                {
                    AndroidInAppPurchaseManager.Client.Purchase(s);
                }
            };
        // Removed again in OnRetrieveProductsFinished, so only the first product-details result
        // triggers a restore.
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished += OnRetrieveProductsFinished; 
        AndroidInAppPurchaseManager.ActionProductPurchased += ProductPurchased;
        AndroidInAppPurchaseManager.ActionBillingSetupFinished += OnBillingConnected;
    }

    void Start()
    {       
        // Runs after Awake, so every id is registered before the details request that
        // OnBillingConnected makes after setup.
        foreach (StoreItem storeItem in m_storeManager.m_storeItems)
        {
            AndroidInAppPurchaseManager.Client.AddProduct(storeItem.storeId);
        }        
    }

    void ProductPurchased(BillingResult billResult)
    {
        // Only response code 0 counts as success. The receipt field carries the purchase Signature
        // and the transaction id carries the Token.
        if (billResult.Response == 0)
        {
            StoreTransactionInfo info = new StoreTransactionInfo();
            info.base64EncodedTransactionReceipt = billResult.Purchase.Signature;
            info.productIdentifier = billResult.Purchase.SKU;
            info.transactionIdentifier = billResult.Purchase.Token;
            Debug.Log("Purchase success : " + info.productIdentifier);
            m_storeManager.OnPurchaseSuccessful(info);
        }
        else
        {
            m_storeManager.OnPurchaseCancelled(billResult.Message);
            Debug.Log("Purchase fail" + billResult.Response);
        }
    }

    /// <summary>
    /// Does not touch m_lastConnectTime, so the purchase handler's 60-second window is unaffected
    /// by this call.
    /// </summary>
    public void ConnectToStore()
    {        
        AndroidInAppPurchaseManager.Client.Connect();
    }

    /// <summary>
    /// Restoring happens automatically in DoRestorePurchases once product details are retrieved.
    /// </summary>
    public void RestorePurchases()
    {
    }

    void OnBillingConnected(BillingResult result)
    {
        Debug.Log("Connection Responce AAA: " + result.Response.ToString() + " " + result.Message + " is Success " + result.IsSuccess);
        // On failure the manager hears nothing here.
        if (result.IsSuccess)
        {
            m_storeManager.OnConnectedToStore();
            AndroidInAppPurchaseManager.Client.RetrieveProducDetails();
        }
    }

    void OnRetrieveProductsFinished(BillingResult result)
    {
        // Unsubscribes first, so a later reconnect that retrieves details again does not repeat
        // the restore.
        AndroidInAppPurchaseManager.ActionRetrieveProducsFinished -= OnRetrieveProductsFinished;
        if (result.IsSuccess)
        {
            DoRestorePurchases();
            Debug.Log("Connection Responce:" + result.Message);
        }
        else
        {
            m_storeManager.OnRestoreTransactionsFailed(result.Message);
            Debug.Log("Connection Responce333333" + result.Response.ToString());
        }
    }

    void DoRestorePurchases()
    {
        AndroidInventory inventory = AndroidInAppPurchaseManager.Client.Inventory;

        // Each owned SKU is looked up again for its details and reported as a success. Here
        // transactionIdentifier holds the Signature and no receipt is set.
        // OnRestoreTransactionsFinished is called even when there are no purchases.
        foreach (GooglePurchaseTemplate purchase in inventory.Purchases)
        {
            Debug.Log("AAAA" + purchase.SKU);
            GooglePurchaseTemplate p = inventory.GetPurchaseDetails(purchase.SKU);
            Debug.Log("BBBBB" + p.SKU);
            StoreTransactionInfo info = new StoreTransactionInfo();
            info.transactionIdentifier = p.Signature;
            info.productIdentifier = p.SKU;
            m_storeManager.OnPurchaseSuccessful(info);
        }
        
        m_storeManager.OnRestoreTransactionsFinished();
    }
}
