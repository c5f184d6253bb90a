/// <summary>
/// Camera modes; Normal, at zero, is the default for an unset value.
/// </summary>
public enum ECameraMode
{
  Normal,
  NormalMiddle,
  NormalFar,
  Front,
}
