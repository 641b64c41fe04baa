/// <summary>
/// Currency kinds; Money is the only value.
/// </summary>
public enum E_Currency
{
	Money
}
