/// <summary>
/// Localizable work stations, None at zero, then three stations.
/// </summary>
[LocaEnum()]
public enum EStation
{
  None,
  Driving,
  Service,
  GasStation
}
