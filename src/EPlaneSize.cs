/// <summary>
/// Plane size classes from Small at zero to Large at three.
/// </summary>
public enum EPlaneSize
{
  Small,
  Medium,
  Big,
  Large
};
