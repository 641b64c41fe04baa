/// <summary>
/// Store connection contract: a connected flag, connecting, and restoring purchases.
/// </summary>
public interface IStoresMethod
{
    bool p_IsConnected { get; }
    void RestorePurchases();
    void ConnectToStore();
}
