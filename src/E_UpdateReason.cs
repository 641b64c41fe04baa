/// <summary>
/// Why a product changed, requested or purchased; passed to OnProductUpdated.
/// </summary>
public enum E_UpdateReason
{
	Requested,
	Purchased
}
