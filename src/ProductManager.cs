using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Keeps the owned amount of each product in memory, only from the store's answers in this run (a
/// purchase, the purchases restored on connecting), and tells the observers of a product about it.
/// ProductStoreManager, on the same GameObject, hands the store's answers in here.
/// </summary>
public class ProductManager : MonoBehaviour
{
    public static ProductManager instance;
    public ProductStoreManager m_productStoreManager;

    private List<KeyValuePair<IProductEvents, string>> m_observers = new List<KeyValuePair<IProductEvents, string>>();
    private Dictionary<string, int> m_amounts = new Dictionary<string, int>();
    // The store's cancel answer names no product, so the one being bought is remembered.
    private string m_purchasingName;

    void Awake()
    {
        instance = this;
        DontDestroyOnLoad(gameObject);
    }

    public void AddObserver(IProductEvents observer, string productName)
    {
        m_observers.Add(new KeyValuePair<IProductEvents, string>(observer, productName));
    }

    public void RequestUpdate(string name)
    {
        Notify(name, o => o.OnProductUpdated(GetProductInfo(name), E_UpdateReason.Requested));
    }

    public void RequestRestore()
    {
        m_productStoreManager.GetComponent<IStoresMethod>().RestorePurchases();
    }

    public void RequestPurchase(string name, E_Currency currency, int price)
    {
        m_purchasingName = name;
        if (m_productStoreManager.OnPurchaseEvent != null)
            m_productStoreManager.OnPurchaseEvent(Array.Find(m_productStoreManager.m_storeItems, i => i.name == name).storeId);
    }

    public ProductInfo GetProductInfo(string name)
    {
        int amount;
        m_amounts.TryGetValue(name, out amount);
        return new ProductInfo { name = name, amount = amount };
    }

    public void AddPurchase(string storeId)
    {
        string name = Array.Find(m_productStoreManager.m_storeItems, i => i.storeId == storeId).name;
        m_amounts[name] = GetProductInfo(name).amount + 1;
        Notify(name, o => o.OnProductUpdated(GetProductInfo(name), E_UpdateReason.Purchased));
    }

    public void PurchaseCancelled()
    {
        Notify(m_purchasingName, o => o.OnPurchaseFailed(GetProductInfo(m_purchasingName), E_FailReason.Cancelled));
    }

    void Notify(string name, Action<IProductEvents> call)
    {
        foreach (KeyValuePair<IProductEvents, string> observer in m_observers)
            if (observer.Value == name)
                call(observer.Key);
    }
}
