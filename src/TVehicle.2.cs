[LocaEnum()]
public enum EVehicleStatus {
  /// <summary>
  /// Vehicle state.
  /// </summary>
  Shop,
  Parked,
  Outside,
  Working,
  OutOfFuel,
  Broken,
  WaitActions,
  Maintenance,
  Upgrade,
  Refueling,
  RentDue
};

/// <summary>
/// Each incident has the same number as its HUD warning, so a cast maps one to the other. First and
/// Last bound the range that excludes None, from DPF to CoolantTemp.
/// </summary>
public enum EVehicleIncident
{
  None,
  First = DPF,
  DPF = (int)EVehicleHudSignal.DPFWarning,
  Engine = (int)EVehicleHudSignal.EngineWarning,
  Brakes = (int)EVehicleHudSignal.BrakesWarning,
  OilPressure = (int)EVehicleHudSignal.OilPressureWarning,
  Battery = (int)EVehicleHudSignal.BatteryWarning,
  CoolantTemp = (int)EVehicleHudSignal.CoolantTempWarning,
  Last = CoolantTemp,
}

[LocaEnum()]
public enum EVehicleSize
{
  /// <summary>
  /// Values are spaced by size, so they can be compared in order.
  /// </summary>
  Tiny = 5,
  Small = 10,
  Medium = 20,
  Large = 30,
  ExtraLarge = 40,
}
