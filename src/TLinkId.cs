/*
 * Identifies a linked item by a type string plus an id string. Equality, hashing and ordering all
 * rest on both strings, so links can serve as dictionary keys or be sorted, type first and then
 * id.
 */
using UnityEngine;

[System.Serializable]
public class TLinkId : System.IComparable
{
	public string m_sType = string.Empty;	// The document type to which this link belongs to

	public string m_sId = string.Empty;		// The Id in the type domain, to which this TLinkId belongs to

    public TLinkId()
    {
    }

    public TLinkId(string sType = "", string sId = "")
    {
        m_sType = sType;
        m_sId = sId;
    }

    public static TLinkId CreateRandomTLinkId(string sType)
    {
        return new TLinkId(sType, System.Guid.NewGuid().ToString());
    }

    public string GetLinkType()
    {
        return m_sType;
    }

    public string GetLinkId()
    {
        return m_sId;
    }

    public override string ToString()
	{
        // An empty id prints only the type: type "Doc" gives "[Doc]", but with id "7" gives
        // "[Doc:7]".
        if (m_sId == string.Empty)
            return "[" + m_sType + "]";
        else
            return "[" + m_sType + ":" + m_sId + "]";
	}

    public override bool Equals(object obj)
    {
        if (object.ReferenceEquals(obj, null) || obj.GetType() != GetType())
            return false;

        var value = (TLinkId) obj;

        return this.m_sType == value.m_sType && this.m_sId == value.m_sId;
    }

    public override int GetHashCode()
    {
        // Hashes only the id, so equal links still hash alike, while links that differ only in
        // type share a hash.
        return m_sId.GetHashCode();
    }

    public int CompareTo(object obj)
    {
        if (object.ReferenceEquals(obj, null)) {
            return 1;
        }

        // An argument that is not a TLinkId makes this cast throw.
        var value = (TLinkId)obj;

        int iTypeCmp = m_sType.CompareTo(value.m_sType);
        if (iTypeCmp != 0) {
            return iTypeCmp;
        }
        else {
            return m_sId.CompareTo(value.m_sId);
        }
    }

    public static bool operator ==(TLinkId obj1, TLinkId obj2)
    {
        // ReferenceEquals avoids re-entering this operator. Two nulls are equal, exactly one null
        // is unequal, and otherwise CompareTo decides.
        if (System.Object.ReferenceEquals(obj1, null) && System.Object.ReferenceEquals(obj2, null))
            return true;
        else if (System.Object.ReferenceEquals(obj1, null) || System.Object.ReferenceEquals(obj2, null))
            return false;

        else
            return obj1.CompareTo(obj2) == 0;
    }

    public static bool operator !=(TLinkId obj1, TLinkId obj2)
    {
        return !(obj1 == obj2);
    }
}
