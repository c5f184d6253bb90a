/// <summary>
/// Incident values copy the matching EVehicleHudSignal warnings, seven to twelve; First and Last
/// alias DPF and CoolantTemp.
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
