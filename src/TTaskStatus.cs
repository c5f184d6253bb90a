/// <summary>
/// Status ladders for flight tasks and single tasks share most step names, but ETaskStatus starts
/// with Inactive, so Idle is zero in one and one in the other; a time status enum sits between.
/// </summary>
public enum EFlightTaskStatus
{
  Idle,
  Active,
  AIDrivingToTaskEnter,
  AIDrivingToTaskPark,
  ReadyToPerformTask,
  PerformingTask,
  TaskDone,
  AIReverseToAreaExit,
  AIDrivingToGaragePark,
  AllDone,
}

/// <summary>
/// Flight task timing states, from TBD at zero to Completed and Canceled.
/// </summary>
public enum EFlightTaskTimeStatus
{
  TBD,
  Prepare,
  Start,
  Late,
  VeryLate,
  Completed,
  Canceled,
}

public enum ETaskStatus
{
  Inactive,
  Idle,
  Active,
  AIDrivingToTaskEnter,
  AIDrivingToTaskPark,
  ReadyToPerformTask,
  PerformingTask,
  Done,
  AIReverseToAreaExit,
  AIDrivingToGaragePark,
  Completed
}
