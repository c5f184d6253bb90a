/// <summary>
/// Task types with explicit values grouped in tens, e.g. 20 and 21 for fuel and fire.
/// </summary>
[LocaEnum()]
public enum ETaskType
{
  FollowMe = 10,
  Security = 11,
  Police = 12,

  FuelTransport = 20,
  Fire = 21,

  Bus = 30,

  Gangway = 40,
  Cattering = 41,
  CargoTransport = 42,
  CargoLoader = 43,
  BaggageTransport = 44,
  BaggageLoader = 45,

  AirplaneCarrier = 50,

  Other = 100,
  SkyBridge = 101,
  RemoveFromGate = 102,
};
