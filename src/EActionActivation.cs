/// <summary>
/// Names the trigger conditions for action activation; Never is zero and the default value.
/// </summary>
public enum EActionActivation
{
  Never,
  Immediately,
  PlaneLanded,
  PlaneOnGate,
  PlaneBoarded,
  DependendAreaParked,
  DependendAreaDone,
  PlaneLanding,
  PlaneTaxiWait,
  PlaneTaxi,
  AirplaneCarrier,
}
