/// <summary>
/// Localizable flight direction with two members, Arrival at zero and Departure at one.
/// </summary>
[LocaEnum()]
public enum EFlightDirection
{
  Arrival,
  Departure,
}
