/*
 * Unity component exposing an array of TVehicleUpgradeLevel entries as a serialized public field.
 */
using UnityEngine;

[LocaMonoName()]
public class VehicleUpgrade : MonoBehaviour
{
  public TVehicleUpgradeLevel[] Levels;
}
