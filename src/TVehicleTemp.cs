/*
 * Drives a vehicle's engine temperature once per call: an inactive vehicle cools at
 * TempIdleDecrease per minute while above the outside temperature, and an active one heats at
 * TempRPMIncreaseFactor scaled by the RPM curve while below MaxTemp.
 */
using UnityEngine;
using System;

[Serializable]
public class TVehicleTemp
{
	public float MaxTemp = 98.0f;

	[Tooltip("Temp idle decrease per minute (per minute).")]
	public float TempIdleDecrease = 15.0f;

	[Tooltip("Temp increase with RPM factor (per minute).")]
	public float TempRPMIncreaseFactor = 30.0f;

	[Tooltip("Temp increase with RPM.")]
	public AnimationCurve TempRPMIncrease = new AnimationCurve(
		new Keyframe(0.0f, 0.1f),
		new Keyframe(0.5f, 0.3f),
		new Keyframe(1.0f, 1.0f)
	);

	public void Update (Vehicle xVehicle) 
	{
		if (!xVehicle.m_bActive) {
			if (xVehicle.m_xGameVehicle.m_fEngineTemp > GameEnvironment.me.Environment.OusideTemp) {
				xVehicle.m_xGameVehicle.m_fEngineTemp -= TempIdleDecrease * MainGame.me.Game.GetDeltaTime / 60.0f;
			}
			return;
		}

		float fRPMFactor = xVehicle.m_fRPM / xVehicle.TopRPM;
		// At half of TopRPM the curve gives 0.3, so heating is 9 per minute; dividing delta time
		// by 60 turns that rate into this frame's step.
		float fTempFactor = TempRPMIncreaseFactor * TempRPMIncrease.Evaluate(fRPMFactor);

		if (xVehicle.m_xGameVehicle.m_fEngineTemp < MaxTemp) {
			xVehicle.m_xGameVehicle.m_fEngineTemp += fTempFactor * MainGame.me.Game.GetDeltaTime / 60.0f;
		}
	}
}
