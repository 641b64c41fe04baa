// Plain stand-in for the SA Android Native billing (billing service, not rebuilt): it answers unpaid — connecting succeeds, every purchase comes back cancelled, the inventory is empty.
using System;
using System.Collections.Generic;
using UnityEngine;

public static class AndroidInAppPurchaseManager
{
	private static readonly AN_InAppClient s_client = new AN_InAppClient();
	public static AN_InAppClient Client { get { return s_client; } }

	public static event Action<BillingResult> ActionRetrieveProducsFinished;
	public static event Action<BillingResult> ActionProductPurchased;
	public static event Action<BillingResult> ActionBillingSetupFinished;

	internal static void RaiseRetrieveProducsFinished(BillingResult result) { if (ActionRetrieveProducsFinished != null) ActionRetrieveProducsFinished(result); }
	internal static void RaiseProductPurchased(BillingResult result) { if (ActionProductPurchased != null) ActionProductPurchased(result); }
	internal static void RaiseBillingSetupFinished(BillingResult result) { if (ActionBillingSetupFinished != null) ActionBillingSetupFinished(result); }
}

public class AN_InAppClient
{
	private readonly List<string> m_products = new List<string>();
	private readonly AndroidInventory m_inventory = new AndroidInventory();
	private bool m_connected;

	public bool IsConnected { get { return m_connected; } }
	public AndroidInventory Inventory { get { return m_inventory; } }

	public void Connect()
	{
		Debug.Log("Billing: connected");
		m_connected = true;
		// The setup event fires before Connect returns, so handlers run inside the call. The real
		// billing service answers later, asynchronously.
		AndroidInAppPurchaseManager.RaiseBillingSetupFinished(new BillingResult(0, "Setup successful"));
	}

	public void AddProduct(string sku)
	{
		if (!m_products.Contains(sku))
			m_products.Add(sku);
	}

	public void RetrieveProducDetails()
	{
		Debug.Log("Billing: product details of " + string.Join(", ", m_products) + " retrieved, " + m_inventory.Purchases.Count + " purchases owned");
		// Nothing is fetched here: success is raised at once and no product details are filled in.
		// The real service queries the store first.
		AndroidInAppPurchaseManager.RaiseRetrieveProducsFinished(new BillingResult(0, "Products retrieved"));
	}

	public void Purchase(string sku)
	{
		Debug.Log("Billing: purchase of " + sku + " cancelled (the stand-in takes no payment)");
		AndroidInAppPurchaseManager.RaiseProductPurchased(new BillingResult(1, "User canceled"));
	}
}

public class BillingResult
{
	private readonly int m_response;
	private readonly string m_message;
	private readonly GooglePurchaseTemplate m_purchase;

	public BillingResult(int response, string message, GooglePurchaseTemplate purchase = null)
	{
		m_response = response;
		m_message = message;
		m_purchase = purchase;
	}

	public int Response { get { return m_response; } }
	public string Message { get { return m_message; } }
	public bool IsSuccess { get { return m_response == 0; } }
	/// <summary>The purchase a successful purchase result carries; null otherwise.</summary>
	public GooglePurchaseTemplate Purchase { get { return m_purchase; } }
}

public class GooglePurchaseTemplate
{
	public string SKU;
	public string Token;
	public string Signature;
}

public class AndroidInventory
{
	private readonly List<GooglePurchaseTemplate> m_purchases = new List<GooglePurchaseTemplate>();

	public List<GooglePurchaseTemplate> Purchases { get { return m_purchases; } }

	public GooglePurchaseTemplate GetPurchaseDetails(string sku)
	{
		return m_purchases.Find(p => p.SKU == sku);
	}

	/// <summary>Test-only: puts an owned purchase in the inventory; nothing in the program calls it.</summary>
	public void AddPurchase(GooglePurchaseTemplate purchase)
	{
		m_purchases.Add(purchase);
	}
}
