/// <summary>
/// Localizable loader steps for control, lock and lift moves, numbered from zero.
/// </summary>
[LocaEnum()]
public enum ELoaderTask
{
  MoveControlUp,
  MoveControlDown,
  LockControl,
  UnlockControl,
  MoveLiftUp,
  MoveLiftDown,
  LoadLiftFromPlane,
  LoadLiftFromTractor,
  UnloadLiftToPlane,
  UnloadLiftToTractor,
}
