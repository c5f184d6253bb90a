/*
 * Data-contract record of a circular arc path piece: center, radius, start angle, sweep and
 * length, plus a turn factor.
 */
using System.Runtime.Serialization;

[System.Serializable]
[DataContract()]
public struct NavigationArcData
{
  [DataMember()]
  public int version;
  [DataMember()]
  public float centerX;
  [DataMember()]
  public float centerY;
  [DataMember()]
  public float length;
  [DataMember()]
  public float radius;
  [DataMember()]
  public float angle0;
  [DataMember()]
  public float angleSweep;
  [DataMember()]
  public float turnFactor;
}
