/// <summary>
/// Ambient mode choice; None has value 0, so it is the default for unset fields.
/// </summary>
public enum TOD_AmbientType
{
	None,
	Color,
	Gradient,
	Spherical
}
