using UnityEngine;
using System;

/// <summary>
/// Data for one upgrade step: transforms to show and hide, price, time, required engineer level,
/// and multipliers. A multiplier of 1 means no change.
/// </summary>
[Serializable]
public class TVehicleUpgradeLevel
{
  /// <summary>
  ///  Level 1 is standart level meaning that it is the 0 upgrade/default solution.
  /// </summary>
  public Transform[] Show = null;
  public Transform[] Hide = null;

  // Level price
  public int Price = 1000;
  // Vehicle level (modifies speed, performance, etc)
  public int Level = 1;
  // Time needed to upgrade
  public float UpgradeTime = 30f; // Default time 30h
  // Required engineer level for upgrade
  public int EngineerLevel = 1;

  public float SpeedFactor = 1;
  public float FuelConsumptionFactor = 1;
  public float BrakeFactor = 1;
  public float CapacityFactor = 1;
  public float ReliabilityModifier = 1;
  public float TireFactor = 1;

  /// <summary>
  /// Turns a factor into a signed percent; the fraction is cut off, not rounded. Examples: 1.25
  /// gives "+25%", 1.5 gives "+50%", 0.75 gives "-25%".
  /// </summary>
  string FactorNum(float fValue)
  {
    if (fValue > 1)
      return "+" + (int)(fValue * 100 - 100) + "%";
    else
    if (fValue < 1)
      return "-" + (int)(100 - fValue * 100) + "%";
    // A factor of exactly 1 means no change and gives an empty string.
    return string.Empty;
  }

  /// <summary>
  /// Builds the tooltip text for this upgrade level. Each factor that differs from 0 and 1 is
  /// appended to sToolTip, separated by ", ".
  /// </summary>
  public string GetToolTip(bool bMoreInfo = false, bool bRequirements = false)
  {
    string sToolTip = string.Empty;
    // A factor of 0 or 1 is left out of the text.
    if ((SpeedFactor != 0) && (SpeedFactor != 1))
      sToolTip = "SpeedFactor " + FactorNum(SpeedFactor);
    if ((FuelConsumptionFactor != 0) && (FuelConsumptionFactor != 1))
      sToolTip += (sToolTip.Length > 0 ? ", " : "") + "FuelConsumptionFactor " + FactorNum(FuelConsumptionFactor);
    if ((BrakeFactor != 0) && (BrakeFactor != 1))
      sToolTip += (sToolTip.Length > 0 ? ", " : "") + "BrakeFactor " + FactorNum(BrakeFactor);
    if ((CapacityFactor != 0) && (CapacityFactor != 1))
      sToolTip += (sToolTip.Length > 0 ? ", " : "") + "CapacityFactor " + FactorNum(CapacityFactor);
    if ((ReliabilityModifier != 0) && (ReliabilityModifier != 1))
      sToolTip += (sToolTip.Length > 0 ? ", " : "") + "ReliabilityModifier " + FactorNum(ReliabilityModifier);
    if ((TireFactor != 0) && (TireFactor != 1))
      sToolTip += (sToolTip.Length > 0 ? ", " : "") + "TireFactor " + FactorNum(TireFactor);

    // UpgradeTime is appended as it stands, with "h" after it. Example: 30 gives ". Est time
    // 30h.".
    if (bMoreInfo)
      sToolTip += ". Est time " + UpgradeTime.ToString() + "h.";
    // Price is formatted by eMath.NumToCurrency.
    if (bRequirements)
      sToolTip += ". " + "Level " + Level.ToString() + " price " + eMath.NumToCurrency(Price) + ".";
    return sToolTip;
  }
}
