/// <summary>
/// Order values: Bottom is -5, Normal 0, Top 5, so sorting by value puts Bottom first.
/// </summary>
public enum EMapItemOrder
{
  Bottom = -5,
  Normal = 0,
  Top = 5
}
