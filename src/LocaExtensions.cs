/// <summary>
/// Localisation shortcut for ids held as strings, e.g. option labels.
/// </summary>
public static class LocaExtensions
{
	public static string L(this string sId)
	{
		return LocalizationManager.L(sId);
	}
}
