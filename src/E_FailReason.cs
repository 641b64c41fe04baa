/// <summary>
/// Purchase failure reasons passed to IProductEvents; only Cancelled exists.
/// </summary>
public enum E_FailReason
{
	Cancelled
}
