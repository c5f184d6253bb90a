/// <summary>
/// HUD signal and mini display kinds; each ends with Count, equal to the number of members before
/// it.
/// </summary>
public enum EVehicleHudSignal
{
  None,
  Lights,
  FogLamp,
  GlowPlug,
  Left,
  Right,
  ParkingBrake,
  DPFWarning,
  EngineWarning,
  BrakesWarning,
  OilPressureWarning,
  BatteryWarning,
  CoolantTempWarning,
  LightsWarning,
  FuelLowWarning,
  Count,
}

public enum EVehicleHudMiniDisplay
{
  FuelConsumption,
  Temp,
  DPF,
  Service,

  Count
}
