/// <summary>
/// Localizable personnel modes: Available, Hired, Working, numbered zero to two.
/// </summary>
[LocaEnum()]
public enum EPersonnelMode
{
  Available,
  Hired,
  Working,
}
