using UnityEngine;

public class MonoBehaviourLink : MonoBehaviour, ILink
{
    public TLinkId m_xLinkId;

    /// <summary>
    /// The default id uses the runtime type name with an empty second part until SetId replaces it.
    /// </summary>
    public MonoBehaviourLink()
    {
        m_xLinkId = new TLinkId(GetType().Name, string.Empty);
    }

    public virtual TLinkId GetId()
    {
        return m_xLinkId;
    }

    public virtual void SetId(TLinkId xId)
    {
        m_xLinkId = xId;
    }
}
