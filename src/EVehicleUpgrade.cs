/// <summary>
/// Upgrade categories; TVehicleUpgradeLevel holds a factor or modifier named after each.
/// </summary>
public enum EVehicleUpgrade
{
  Speed,
  FuelConsumption,
  Brake,
  Capacity,
  Reliability,
  Tire,
}
