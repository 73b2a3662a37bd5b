// Stand-in for PreciseLocale: the device's region, taken from the current culture.
using System.Globalization;

public static class PreciseLocale
{
	// Two-letter region code of the current culture ("US" for "en-US"); empty when the culture names no region.
	public static string GetRegion()
	{
		string name = CultureInfo.CurrentCulture.Name;
		if (string.IsNullOrEmpty(name))
			return string.Empty;
		try
		{
			return new RegionInfo(name).TwoLetterISORegionName;
		}
		catch (System.ArgumentException)
		{
			return string.Empty;
		}
	}
}
