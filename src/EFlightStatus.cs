/// <summary>
/// Localizable flight statuses, InAir first at zero, then Delayed and Canceled last.
/// </summary>
[LocaEnum()]
public enum EFlightStatus
{
  InAir,
  Landing,
  Landed,
  Arrived,
  Boarding,
  ReadyToLeave,
  Departing,
  Completed,
  Delayed,
  Canceled,
};
