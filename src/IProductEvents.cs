/// <summary>
/// Listener for product updates, failed purchases and reaching the maximum level.
/// </summary>
public interface IProductEvents
{
    void OnProductUpdated(ProductInfo prodInfo, E_UpdateReason reason);
    void OnPurchaseFailed(ProductInfo prodInfo, E_FailReason reason);
    void OnLeveledMaxLevelAchieved();
}
