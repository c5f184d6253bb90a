/// <summary>
/// Task visualization kinds for an area; None is zero, the value an unset field holds.
/// </summary>
public enum EAreaTaskVisualization
{
  None,
  Passengers,
  Baggage,
  Cargo,
  Fuel,
}
