/// <summary>
/// Currency choices, where Auto at zero precedes three fixed currencies.
/// </summary>
public enum ECurrencyType
{
  Auto,
	Euros,
	Dollars,
	Pounds,
}
