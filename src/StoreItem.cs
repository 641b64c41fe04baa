/*
 * Serializable store entry with the store product id and display name, as Scenes fills it for
 * remove_ads.
 */
using System;

[Serializable]
public class StoreItem
{
    public string storeId;
    public string name;
}
