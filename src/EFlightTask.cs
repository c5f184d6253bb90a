/// <summary>
/// Phases of a flight task with explicit values zero, one and two.
/// </summary>
public enum EFlightTask
{
  StartTask = 0,
  MainTask = 1,
  EndTask = 2,
}
