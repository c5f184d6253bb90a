/// <summary>
/// Parking space functions skip value two: Refuel is three, Home four.
/// </summary>
[LocaEnum()]
public enum EParkingSpaceFunction
{
  Parking,
  Service,
  Refuel = 3,
  Home = 4,
}

public enum EParkingUsage
{
  NewVehicles,
  User,
  AI,
  GasStation,
  AIReturn,
  Service,
}
