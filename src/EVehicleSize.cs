/// <summary>
/// Vehicle size classes from Tiny to ExtraLarge, each with an explicit value.
/// </summary>
[LocaEnum()]
public enum EVehicleSize
{
  Tiny = 5,
  Small = 10,
  Medium = 20,
  Large = 30,
  ExtraLarge = 40,
}
