/// <summary>
/// Localizable flight type: passengers, cargo or military, numbered zero to two.
/// </summary>
[LocaEnum()]
public enum EFlightType
{
  Passengers,
  Cargo,
  Military,
}
