/*
 * Turns and stretches this object's transform each frame to follow the linked vehicle's steering
 * angle and speed.
 */
using System.Collections.Generic;
using UnityEngine;

public class AICollider : MonoBehaviour
{
	[HideInInspector]
	public AIVehicle m_xAIVehicle;

	/// <summary>
	/// Arguments go value0, value1, result0, result1, so speed 10 maps to a Z scale of 0.5 and
	/// speed 30 to 2.
	/// </summary>
	public TValueBlend SpeedScale = new TValueBlend(10f, 30f, 0.5f, 2f);

	public List<AIVehicle> m_axCollider = new List<AIVehicle>();

	private void UpdateAIVehicle()
	{
	}

	private bool Blocking(AIVehicle xVehicle, AIVehicle xBlocker)
	{
		return false;
	}

	private void OnTriggerEnter(Collider xOther)
	{
	}

	private void OnTriggerExit(Collider xOther)
	{
	}

	private void Update()
	{
		// A missing vehicle or NaN steering or speed leaves the transform as it was.
		if (!(m_xAIVehicle == null) && !float.IsNaN(m_xAIVehicle.m_xGameAIVehicle.m_fSteering) && !float.IsNaN(m_xAIVehicle.m_xGameAIVehicle.m_fSpeed))
		{
			base.transform.localEulerAngles = new Vector3(0f, 0f - m_xAIVehicle.m_xGameAIVehicle.m_fSteering, 0f);
			base.transform.localScale = new Vector3(1f, 1f, SpeedScale.Evaluate(m_xAIVehicle.m_xGameAIVehicle.m_fSpeed));
		}
	}
}
