/// <summary>
/// Cloud quality types.
/// </summary>
public enum TOD_CloudQualityType
{
	/// <summary>
	/// Values run from lowest to highest quality.
	/// </summary>
	Low,
	Medium,
	High
}
