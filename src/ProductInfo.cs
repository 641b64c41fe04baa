/// <summary>
/// A product's name and amount, passed with product update and failure events.
/// </summary>
public class ProductInfo
{
    public string name;
    public int amount;
}
