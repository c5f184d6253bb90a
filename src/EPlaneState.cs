/// <summary>
/// Plane states, Idle through Delete, plus a separate enum of plane targets.
/// </summary>
public enum EPlaneState
{
  Idle,
  Landing,
  TaxiWait,
  Taxi,
  Landed,
  WaitForDriveToTakeOff,
  DriveToTakeOff,
  ReadyToTakeOff,
  TakingOff,
  Driving,
  Arrived,
  Delete,
}

public enum EPlaneTarget
{
  None,
  Taxi,
  Gate,
  Parking,
  BackOff,
  TakeOff,
}
