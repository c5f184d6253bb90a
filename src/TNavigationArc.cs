/*
 * Models a circular arc navigation piece as a center, a radius, a start angle and a signed sweep.
 * Initialize derives these from two points on the circle and precomputes the length and a turn
 * factor. Position and Tangent map a distance along the arc to an angle by taking its fraction of
 * the length. LoadData and GetSaveData copy the stored fields to and from NavigationArcData
 * without recomputing anything.
 */
using UnityEngine;

public class TNavigationArc : TNavigationPiece
{
    public Vector2 m_vCenter;
    public float m_fLength;
    public float m_fRadius;
    public float m_fAngle0;
    /// <summary>
    /// Signed angle in radians, kept within [-π, π]; its sign gives the direction of travel.
    /// </summary>
    public float m_fAngleSweep;
    public float m_fTurnFactor;
    //=========================================================================
    //=========================================================================
    public TNavigationArc()
    {
    }

    public TNavigationArc(Vector2 vCenter, Vector2 vPos0, Vector2 vPos1)
    {
        Initialize(vCenter, vPos0, vPos1);
    }

    //=========================================================================
    public void Initialize(Vector2 vCenter, Vector2 vPos0, Vector2 vPos1)
    {
        m_vCenter = vCenter;
        Vector2 v0 = (vPos0 - vCenter).normalized;
        Vector2 v1 = (vPos1 - vCenter).normalized;
        // Only vPos0 sets the radius; vPos1 contributes only its direction from the center.
        m_fRadius = (vPos0 - vCenter).magnitude;
        float fAngle0 = Mathf.Atan2(v0.y, v0.x);
        float fAngle1 = Mathf.Atan2(v1.y, v1.x);
        m_fAngle0 = fAngle0;
        // The raw difference can reach almost ±2π, so it is wrapped to take the shorter way round;
        // e.g. 170° to -170° gives -340°, wrapped to +20°.
        m_fAngleSweep = fAngle1 - fAngle0;
        if (m_fAngleSweep > Mathf.PI)
        {
            m_fAngleSweep -= Mathf.PI * 2.0f;
        }
        if (m_fAngleSweep < -Mathf.PI)
        {
            m_fAngleSweep += Mathf.PI * 2.0f;
        }

        m_fLength = Mathf.Abs(m_fRadius * m_fAngleSweep);

        // The product of two eMath.Blend results, one taken from the radius and one from the
        // absolute sweep.
        m_fTurnFactor = eMath.Blend(m_fRadius, 2f, 100f, 0.5f, 0.8f, true) * 
                        eMath.Blend(Mathf.Abs(m_fAngleSweep), 0.2f, 0.6f, 0.0f, 1.0f, true);
    }

    public override float Length()
    {
        return m_fLength;
    }

    public override float TurnFactor()
    {
        return m_fTurnFactor;
    }

    public override Vector2 Position(float fOffset)
    {
        // Offset divided by length is the fraction travelled; e.g. an offset of half the length
        // gives m_fAngle0 + m_fAngleSweep / 2.
        float f = m_fAngle0 + m_fAngleSweep * fOffset / m_fLength;
        return m_vCenter + new Vector2(Mathf.Cos(f), Mathf.Sin(f)) * m_fRadius;
    }

    public override Vector2 Tangent(float fOffset)
    {
        float f = m_fAngle0 + m_fAngleSweep * fOffset / m_fLength;
        // The derivative of (cos f, sin f) is (-sin f, cos f); for a negative sweep it is negated
        // so the tangent points the way the arc is travelled.
        if (m_fAngleSweep < 0)
        {
            return new Vector2(Mathf.Sin(f), -Mathf.Cos(f));
        }
        else
        {
            return new Vector2(-Mathf.Sin(f), Mathf.Cos(f));
        }
    }
    //=========================================================================
    //=========================================================================
    public override void LoadData(object data)
    {
        // Data of any other type is ignored and the fields are left unchanged.
        if (data == null || !(data is NavigationArcData))
        {
            return;
        }
        NavigationArcData xData = (NavigationArcData)data;
        m_vCenter = new Vector2(xData.centerX, xData.centerY);
        m_fLength = xData.length;
        m_fRadius = xData.radius;
        m_fAngle0 = xData.angle0;
        m_fAngleSweep = xData.angleSweep;
        m_fTurnFactor = xData.turnFactor;
    }
    //=========================================================================
    public override object GetSaveData()
    {
        NavigationArcData xData = new NavigationArcData();
        xData.version = 0;
        xData.centerX = m_vCenter.x;
        xData.centerY = m_vCenter.y;
        xData.length = m_fLength;
        xData.radius = m_fRadius;
        xData.angle0 = m_fAngle0;
        xData.angleSweep = m_fAngleSweep;
        xData.turnFactor = m_fTurnFactor;
        return xData;
    }
    //=========================================================================
}
