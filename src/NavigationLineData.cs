/*
 * Data-contract record of a straight path piece between two points, with its direction components
 * and length stored alongside.
 */
using System.Runtime.Serialization;

[System.Serializable]
[DataContract()]
public struct NavigationLineData
{
  [DataMember()]
  public int version;
  [DataMember()]
  public float point0X;
  [DataMember()]
  public float point0Y;
  [DataMember()]
  public float point1X;
  [DataMember()]
  public float point1Y;
  [DataMember()]
  public float dirX;
  [DataMember()]
  public float dirY;
  [DataMember()]
  public float length;
}
