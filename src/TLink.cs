/*
 * Link marks types the serializer writes once and then references; TLink carries that TLinkId,
 * named after its type by default.
 */
using System;

public class Link : Attribute
{
	
}

[Link]
public class TLink : ILink
{
	public TLinkId			m_xLinkId;

	public TLink()
	{
		m_xLinkId = new TLinkId( GetType().Name, string.Empty );
	}

	public virtual TLinkId GetId()
	{
		return m_xLinkId;
	}

	public virtual void SetId( TLinkId xId )
	{
		m_xLinkId = xId;
	}
}
