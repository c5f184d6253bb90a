/// <summary>
/// List item state, Normal at zero or Selected at one.
/// </summary>
public enum EListItemState
{
  Normal,
  Selected,
}
