/*
 * Hides the pause screen's remove-ads button once the "Remove Ads" product is owned. OnEnable
 * registers this object as an observer of that product, subscribes to the store's events and asks
 * for a product update. Once the store connects, a restore is requested. When OnProductUpdated
 * reports a positive amount, a flag is set and the button is removed if one has been found. The
 * flag outlives scene loads, so OnLevelWasLoaded removes the button again on each newly loaded
 * pause screen.
 */
using UnityEngine;
using System;

public class IAPManager : MonoBehaviour, IProductEvents
{
	private GameObject m_removeAdsButton;
	private GameObject m_racerAdsButton;
	
	private bool m_buyButtonClicked;
	/// <summary>
	/// Stays true once set, because nothing here clears it, so every later scene with a pause
	/// screen also loses its button.
	/// </summary>
	private bool m_removeAdsTriggered;
	
	private void OnLevelWasLoaded(int level)
	{
		// Scenes without a pause screen (Loading) have no buttons to find.
		GameObject pauseScreen = GameObject.FindWithTag("PauseScreen");
		if(pauseScreen == null) return;
		// Only direct children of the pause screen are searched, so a button nested deeper is not
		// found.
		foreach(Transform t in pauseScreen.transform)
		{
			if(t.CompareTag("RemoveAdsButton"))
			{
				m_removeAdsButton = t.gameObject;
			}
			else if(t.CompareTag("RacerAdButton"))
			{
				m_racerAdsButton = t.gameObject;
			}
		}
		
		if(m_removeAdsTriggered && m_removeAdsButton != null)
		{
			RemoveAdsButton();
		}
	}

	private void OnEnable()
	{
			ProductManager.instance.AddObserver(this, "Remove Ads");
			GameManager.OnRemoveAds += OnRemoveAds;
			ProductManager.instance.m_productStoreManager.OnConnectedToStoreEvent += OnConnectedToStore;
			ProductManager.instance.m_productStoreManager.OnRestoreTransactionsFinishedEvent += OnRestoreTransactionsFinished;
			ProductManager.instance.m_productStoreManager.OnRestoreTransactionsFailedEvent += OnRestoreTransactionsFailed;
			ProductManager.instance.m_productStoreManager.OnPurchaseCancelledEvent += OnPurchaseCancelled;
			
			// Asks for the current state of the product, so ownership can be reported through
			// OnProductUpdated soon after enabling.
			ProductManager.instance.RequestUpdate("Remove Ads");
	}
	
	private void OnDisable()
	{
			GameManager.OnRemoveAds -= OnRemoveAds;
			ProductManager.instance.m_productStoreManager.OnConnectedToStoreEvent -= OnConnectedToStore;
			ProductManager.instance.m_productStoreManager.OnRestoreTransactionsFinishedEvent -= OnRestoreTransactionsFinished;
			ProductManager.instance.m_productStoreManager.OnRestoreTransactionsFailedEvent -= OnRestoreTransactionsFailed;
			ProductManager.instance.m_productStoreManager.OnPurchaseCancelledEvent -= OnPurchaseCancelled;
	}
	
	private void OnConnectedToStore()
	{
			// The restore is requested only after the store reports a connection, not in OnEnable.
			ProductManager.instance.RequestRestore();
	}
	
	
	private void OnRemoveAds()
	{
			RemoveAds();
	}
	
	private void RemoveAds()
	{
			ProductManager.instance.RequestPurchase("Remove Ads", E_Currency.Money, 0);
	}
	
	private void OnPurchaseCancelled(string reason)
	{
			m_buyButtonClicked = false;
	}
	
	private void OnRestoreTransactionsFailed(string reason)
	{
			Debug.Log("Restore transaction failed: "+reason);
			m_buyButtonClicked = false;
	}
	
	private void OnRestoreTransactionsFinished()
	{	
	}
	
	public void OnProductUpdated(ProductInfo prodInfo, E_UpdateReason reason)
	{
			Debug.Log("OnProdUpdated: " + prodInfo.name + " : " + prodInfo.name.Equals("Remove Ads") + " : " + prodInfo.amount);
			// Only this product with an amount above zero counts; an amount of 0 leaves the flag
			// as it was.
			if(prodInfo.name.Equals("Remove Ads") && prodInfo.amount>0)
			{
				m_removeAdsTriggered = true;
				if(m_removeAdsButton != null)
				{
					RemoveAdsButton();
				}
			}
	}
	
	public void OnPurchaseFailed(ProductInfo prodInfo, E_FailReason reason)
	{
			m_buyButtonClicked = false;
			Debug.Log("Purchase failed " + reason);
	}
	
	public void OnLeveledMaxLevelAchieved()
	{}
	
	void RemoveAdsButton()
	{
		// Before the destroy, the racer button takes the removed button's m_Yviewport, so it moves
		// into the freed slot. Both buttons must have been found.
		m_racerAdsButton.GetComponent<GUIAdjuster>().m_Yviewport = m_removeAdsButton.GetComponent<GUIAdjuster>().m_Yviewport;
		Destroy(m_removeAdsButton);
		// Clearing the reference makes later checks against null skip a second removal.
		m_removeAdsButton = null;
	}
}
