/*
 * Models a straight navigation segment from one point to another, with a unit direction and a
 * length. Position moves along the direction by the given distance, and the tangent is constant.
 * LoadData and GetSaveData copy all four fields to and from NavigationLineData as stored, with no
 * recomputation.
 */
using UnityEngine;

public class TNavigationLine : TNavigationPiece
{
    public Vector2 m_vPoint0;
    public Vector2 m_vPoint1;
    public Vector2 m_vDir;
    public float m_fLength;
    //=========================================================================
    //=========================================================================
    public TNavigationLine()
    {
    }

    public TNavigationLine(Vector2 vPos0, Vector2 vPos1)
    {
        Initialize(vPos0, vPos1);
    }

    public void Initialize(Vector2 vPos0, Vector2 vPos1)
    {
        m_vPoint0 = vPos0;
        m_vPoint1 = vPos1;
        // The length is read before Normalize, which turns m_vDir into a unit vector; for
        // coincident points Unity's Normalize leaves a zero vector.
        m_vDir = vPos1 - vPos0;
        m_fLength = m_vDir.magnitude;
        m_vDir.Normalize();
    }

    public override float Length()
    {
        return m_fLength;
    }

    public override Vector2 Position(float fOffset)
    {
        // The offset is a distance, not a fraction, because m_vDir has unit length.
        return m_vPoint0 + m_vDir * fOffset;
    }

    public override Vector2 Tangent(float fOffset)
    {
        return m_vDir;
    }

    public override float TurnFactor()
    {
        // Zero means a line counts as not turning, so CreatePoints adds only its two end points.
        return 0.0f;
    }
    //=========================================================================
    //=========================================================================
    public override void LoadData(object data)
    {
        // Data of any other type is ignored and the fields are left unchanged.
        if (data == null || !(data is NavigationLineData))
        {
            return;
        }
        NavigationLineData xData = (NavigationLineData)data;
        m_vPoint0 = new Vector2(xData.point0X, xData.point0Y);
        m_vPoint1 = new Vector2(xData.point1X, xData.point1Y);
        m_vDir = new Vector2(xData.dirX, xData.dirY);
        m_fLength = xData.length;
    }

    public override object GetSaveData()
    {
        NavigationLineData xData = new NavigationLineData();
        xData.version = 0;
        xData.point0X = m_vPoint0.x;
        xData.point0Y = m_vPoint0.y;
        xData.point1X = m_vPoint1.x;
        xData.point1Y = m_vPoint1.y;
        xData.dirX = m_vDir.x;
        xData.dirY = m_vDir.y;
        xData.length = m_fLength;
        return xData;
    }
    //=========================================================================
    //=========================================================================
}
