/*
 * Tooltip color choices: Default at zero, then Warning and Error.
 */
using UnityEngine;
using TMPro;

public enum EToolTipColor
{
  Default,
  Warning,
  Error,
}
