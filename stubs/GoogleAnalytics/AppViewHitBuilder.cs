// Plain stand-in for the Google Analytics v4 screen-view hit builder (analytics service, not rebuilt).
using System.Collections.Generic;

/// <summary>
/// Keeps a screen name and custom dimensions, which DimensionsText lists by ascending index,
/// keeping the last value set for each index.
/// </summary>
public class AppViewHitBuilder
{
	internal string m_screenName = string.Empty;
	private readonly SortedDictionary<int, string> m_dimensions = new SortedDictionary<int, string>();

	public AppViewHitBuilder SetScreenName(string screenName)
	{
		m_screenName = screenName;
		return this;
	}

	public AppViewHitBuilder SetCustomDimension(int index, string value)
	{
		m_dimensions[index] = value;
		return this;
	}

	internal string DimensionsText()
	{
		string text = string.Empty;
		foreach (KeyValuePair<int, string> dimension in m_dimensions)
		{
			text += " [dimension " + dimension.Key + " = " + dimension.Value + "]";
		}
		return text;
	}
}
