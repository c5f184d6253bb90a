/*
 * Door states listed from Closed through opening and open to closing.
 */
using UnityEngine;

public enum EDoorState
{
  Closed,
  OpeningDelay,
  Opening,
  Open,
  ClosingDelay,
  Closing
}
