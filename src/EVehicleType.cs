/// <summary>
/// Vehicle body types from Car at zero to Tractor at four.
/// </summary>
public enum EVehicleType 
{
  Car,
  Van,
  Bus,
  Truck,
  Tractor
}
