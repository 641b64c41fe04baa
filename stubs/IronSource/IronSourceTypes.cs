// Plain stand-in for the IronSource ad SDK's small value types (ad service, not rebuilt): ad unit names, error, placement, banner size and position.

public static class IronSourceAdUnits
{
	public const string REWARDED_VIDEO = "rewardedvideo";
	public const string INTERSTITIAL = "interstitial";
	public const string BANNER = "banner";
}

public class IronSourceError
{
	/// <summary>
	/// Code and description can be read only through ToString here. The SDK's class also offers
	/// getCode and getDescription.
	/// </summary>
	private readonly int m_code;
	private readonly string m_description;

	public IronSourceError(int code, string description)
	{
		m_code = code;
		m_description = description;
	}

	public override string ToString() { return m_code + " : " + m_description; }
}

public class IronSourcePlacement
{
	private readonly string m_name;
	private readonly string m_rewardName;
	private readonly int m_rewardAmount;

	public IronSourcePlacement(string name, string rewardName, int rewardAmount)
	{
		m_name = name;
		m_rewardName = rewardName;
		m_rewardAmount = rewardAmount;
	}

	public override string ToString() { return m_name + " : " + m_rewardAmount + " " + m_rewardName; }
}

public class IronSourceBannerSize
{
	public static readonly IronSourceBannerSize BANNER = new IronSourceBannerSize("BANNER");

	private readonly string m_description;

	private IronSourceBannerSize(string description) { m_description = description; }

	public override string ToString() { return m_description; }
}

public enum IronSourceBannerPosition { BOTTOM }
