/// <summary>
/// Option enums for mesh, reflection, stars, moon, sky, color space, color range and fog settings.
/// In each one the first member has value 0 and is the default.
/// </summary>
public enum TOD_MeshQualityType
{
	Low,
	Medium,
	High
}

public enum TOD_ReflectionType
{
	None,
	Cubemap
}

public enum TOD_StarQualityType
{
	Low,
	Medium,
	High
}

public enum TOD_StarsPositionType
{
	Static,
	Rotating
}

public enum TOD_MoonPositionType
{
	OppositeToSun,
	Realistic
}

public enum TOD_SkyQualityType
{
	PerVertex,
	PerPixel
}

public enum TOD_ColorSpaceType
{
	Auto,
	Linear,
	Gamma
}

public enum TOD_ColorRangeType
{
	Auto,
	HDR,
	LDR
}

public enum TOD_FogType
{
	None,
	Atmosphere,
	Directional,
	Gradient
}
