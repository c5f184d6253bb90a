/// <summary>
/// Plane animation kinds, None at zero, then Takeoff and Landing.
/// </summary>
public enum EPlaneAnimation
{
  None,
  Takeoff,
  Landing,
}
