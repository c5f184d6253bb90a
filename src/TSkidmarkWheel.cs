/*
 * Eases one wheel's skidmark intensity toward a target over time and passes it, with the wheel's
 * current mark id, to a Skidmarks object.
 */
using UnityEngine;

public class TSkidmarkWheel
{
	public float m_fIntensity;

	public int m_iId = -1;

	public void SetIntensity(float fIntensity, float fDt)
	{
		// Intensity rises at 4 per second and falls at 6, clamped so it never overshoots the
		// target.
		if (fIntensity > m_fIntensity)
		{
			m_fIntensity += 4f * fDt;
			if (m_fIntensity > fIntensity)
			{
				m_fIntensity = fIntensity;
			}
		}
		if (fIntensity < m_fIntensity)
		{
			m_fIntensity -= 6f * fDt;
			if (m_fIntensity < fIntensity)
			{
				m_fIntensity = fIntensity;
			}
		}
	}

	public void AddSkidmark(Skidmarks xSkidmarks, Vector3 vPos, Vector3 vNormal, float fIntensity, float fWidth, float fDt)
	{
		SetIntensity(fIntensity, fDt);
		m_iId = xSkidmarks.AddSkidMark(vPos, vNormal, m_fIntensity, fWidth, m_iId);
	}

	public void StopSkidmarks()
	{
		// With -1, the next AddSkidmark passes no earlier mark id.
		m_iId = -1;
		m_fIntensity = 0f;
	}
}
