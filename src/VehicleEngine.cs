/*
 * Simulates an automatic gearbox. UpdateEngine multiplies speed by the current 1-based gear's
 * ratio and shifts at most one gear per call when past the thresholds. It then clamps the result
 * to MinRPM..MaxRPM and moves m_fRPM halfway toward it.
 */
using UnityEngine;

public class VehicleEngine : MonoBehaviour {

	[HideInInspector]
	public float m_fRPM = 0;
	public float[] GearsRatio;
	public float MinRPM = 1000.0f;
	public float MaxRPM = 5000.0f;
	public float ShiftDownRPM = 1000.0f;
	public float ShiftUpRPM = 4000.0f;

	[HideInInspector]
	public int m_xGear = 1;

	public bool ShiftDown () 
	{
		if (m_xGear <= 1)
			return false;

		m_xGear--;
		return true;
	}

	public bool ShiftUp () 
	{
		if (m_xGear >= GearsRatio.Length)
			return false;
		
		m_xGear++;
		return true;
	}

	public void UpdateEngine (float fSpeed) 
	{
		if (GearsRatio == null || GearsRatio.Length == 0)
			return;

		if (m_xGear < 1)
			m_xGear = 1;
		if (m_xGear > GearsRatio.Length)
			m_xGear = GearsRatio.Length;

		float fGearRatio = GearsRatio[m_xGear-1];

		float fRPM = fSpeed * fGearRatio;
		if (fRPM < ShiftDownRPM)
			ShiftDown();
		if (fRPM > ShiftUpRPM)
			ShiftUp();

		if (fRPM < MinRPM)
			fRPM = MinRPM;
		if (fRPM > MaxRPM)
			fRPM = MaxRPM;

		// Halfway easing: from 1000 toward a 3000 target gives 2000, then 2500.
		m_fRPM = m_fRPM + (fRPM - m_fRPM) * 0.5f;
	}
}
