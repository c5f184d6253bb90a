/// <summary>
/// Vehicle states, numbered 0 from Shop to 10 at RentDue; the gate form offers no RentDue vehicle
/// for a task.
/// </summary>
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
