/// <summary>
/// Objects carrying a TLinkId that callers can read and replace.
/// </summary>
public interface ILink
{
  TLinkId GetId();
  void SetId(TLinkId xId);
}
