/// <summary>
/// Data of one store transaction; ProductStoreManager reads only productIdentifier.
/// </summary>
public class StoreTransactionInfo
{
    public string productIdentifier;
    public string transactionIdentifier;
    public string base64EncodedTransactionReceipt;
}
