/// <summary>
/// Map item sizes; Custom and ObjectSize follow the three fixed sizes.
/// </summary>
public enum EMapItemSize
{
  Normal,
  Small,
  Big,
  Custom,
  ObjectSize
}
