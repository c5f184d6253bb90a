using UnityEngine;

/// <summary>
/// Keeps the suspension of the vehicle's wheel colliders at the set spring, damper and rest
/// position while the player drives; the vehicle turns it off under AI.
/// </summary>
public class EasySuspension : MonoBehaviour
{
	public float Spring = 35000.0f;
	public float Damper = 4500.0f;
	public float TargetPosition = 0.5f;

	private WheelCollider[] m_axWheel;

	void Start()
	{
		m_axWheel = GetComponentsInChildren<WheelCollider>();
		Apply();
	}

	void FixedUpdate()
	{
		Apply();
	}

	private void Apply()
	{
		foreach (WheelCollider xWheel in m_axWheel)
		{
			JointSpring xSpring = xWheel.suspensionSpring;
			xSpring.spring = Spring;
			xSpring.damper = Damper;
			xSpring.targetPosition = TargetPosition;
			xWheel.suspensionSpring = xSpring;
		}
	}
}
