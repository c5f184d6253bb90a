/// <summary>
/// Admin group enum marked with LocaEnum; HQ is zero and the default.
/// </summary>
[LocaEnum()]
public enum EAdminGroup
{
  HQ,
  Driving,
  Tasks,
  Service,
  GasStation,
}
