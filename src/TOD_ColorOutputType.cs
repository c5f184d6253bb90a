/// <summary>
/// Color output mode: Raw has value 0 and is the default; Dithered is the alternative.
/// </summary>
public enum TOD_ColorOutputType
{
	Raw,
	Dithered
}
