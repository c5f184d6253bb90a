/*
 * Names each achievement as an enum member, numbered from zero in declaration order.
 */
using UnityEngine;

public enum Achievement
{
  FirstDay,
  Level5,
  Level10,
  HandsOff,
  Micromanager,
  Driver,
  HiredWorker,
  RentedVehicle,
  BoughtVehicle,
  MaxFlights,
  MoneyEarned,
  MoneyEarnedMax,
  PersonnelUpgrade,
  VehicleUpgrade,
}
