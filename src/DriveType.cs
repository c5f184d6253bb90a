/*
 * Serializable enum naming which wheels drive, RearWheelDrive at zero by default.
 */
using UnityEngine;

using System;

[Serializable]
public enum DriveType
{
  RearWheelDrive,
  FrontWheelDrive,
  AllWheelDrive
}
