/// <summary>
/// Names the work types of an area; TimeBased, at zero, is the default.
/// </summary>
public enum EAreaWorkType
{
  TimeBased,
  UntilDependencyAreaDone,
  Special,
  UntilPlaneParked,
  RemoveFromGate,
  PushPlaneBack,
  WaitForPlaneParked,
  LastTask,
  SpecialCallback,
}
