/*
 * Holds a visual wheel's radius, steering factor and rotation, which starts at a random angle.
 */
using UnityEngine;

public class AIWheel : MonoBehaviour
{
	public float SteeringFactor;

	[HideInInspector]
	public float m_fRotation;

	public float Radius = 1f;

	private void Start()
	{
		if (Radius != 0f)
		{
			m_fRotation = Random.Range(0, 360);
		}
	}
}
