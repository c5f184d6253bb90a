/// <summary>
/// Localizable work statuses, Idle at zero, ending with Unpaid at four.
/// </summary>
[LocaEnum()]
public enum EPersonnelWorkStatus
{
  Idle,
  Working,
  Sick,
  Injured,
  Unpaid,
};
