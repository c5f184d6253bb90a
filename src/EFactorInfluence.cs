/// <summary>
/// How a factor applies: Disabled at zero, or Relative or Absolute.
/// </summary>
public enum EFactorInfluence
{
  Disabled,
  Relative,
  Absolute,
}
