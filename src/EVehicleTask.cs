/// <summary>
/// Vehicle task kinds, None at zero, ending with Wait at five.
/// </summary>
public enum EVehicleTask
{
  None,
  Maintenance,
  Refuel,
  Upgrade,
  FlightTask,
  Wait,
};
