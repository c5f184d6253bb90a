/// <summary>
/// Plane type, Passengers at zero or Cargo at one.
/// </summary>
public enum EPlaneType
{
  Passengers,
  Cargo
}
