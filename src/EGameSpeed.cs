/// <summary>
/// Game speed steps; Last aliases TimeX20, so it shares the value five.
/// </summary>
public enum EGameSpeed
{
  Pause,
  Normal,
  TimeX2,
  TimeX5,
  TimeX10,
  TimeX20,

  Last = TimeX20
}
