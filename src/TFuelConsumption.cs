/*
 * Simulates fuel burn for a vehicle. Each Update adds the distance moved; once TimeInterval
 * seconds of fixed time have passed, it turns that sum into distance, fuel used, a drain on the
 * tank and a smoothed consumption rate. That rate chases a target chosen for idling, decelerating
 * or accelerating. LoadData and GetSaveData copy the running totals.
 */
using System;
using UnityEngine;

[Serializable]
public class TFuelConsumption
{
    [Tooltip("Fuel usage when engine L/100KM")]
    public float MinFuelUsage;

    [Tooltip("Max fuel usage L/100KM")]
    public float MaxFuelUsage = 25;

    [Tooltip("Idle fuel usage L/h (min RPM)")]
    public float IdleFuelUsage = 1;

    [Tooltip("Fuel usage per 1km speed up/speed")]
    public AnimationCurve FuelUsageCurve =
        new AnimationCurve(new Keyframe(0f, 0.1f), new Keyframe(.5f, .3f), new Keyframe(1f, 1f));

    public AnimationCurve FuelUsageCurveTopSpeed =
        new AnimationCurve(new Keyframe(0f, .6f), new Keyframe(1f, 1f));

    public float CurveTopAcceleration = 20;

    [Tooltip("Fuel consumtion drop (L/s) when vehicle is idling")]
    public float FuelConsumptionDrop = 4;

    public float TimeInterval = 0.5f;

    [HideInInspector]
    public float m_fFuelConsumption;
    [HideInInspector]
    public float m_fFuelUsed;
    [HideInInspector]
    public float m_fDistance;
    [HideInInspector]
    public float m_fAvgFuelConsumption;

    [HideInInspector]
    public float m_fTimeLast;
    [HideInInspector]
    public float m_fSpeedLast;
    public float m_fMoveSum;


    public void Update(Vehicle xVehicle, float fMove, float fCunsumptionFactor = 1)
    {
        float fTime = Time.fixedTime;

        float fTimeDelta = fTime - m_fTimeLast;
        // A single step larger than 10 is dropped rather than counted.
        m_fMoveSum += fMove > 10 ? 0 : fMove;

        if (fTimeDelta < TimeInterval)
            return;

        // The summed movement is divided by 1000, so 250 adds 0.25 to the distance.
        m_fDistance += m_fMoveSum / 1000;
        // This uses fuel used from before this interval's addition. Any distance under 0.01 gives
        // 0.
        m_fAvgFuelConsumption = (m_fDistance < 0.01f) ? 0 : m_fFuelUsed / m_fDistance;

        if (m_fMoveSum < 0.1f)
        {
            // While idle, the rate is multiplied by elapsed seconds over 3600. For example, rate 1
            // over 0.5 s adds about 0.00014.
            m_fFuelUsed += m_fFuelConsumption * fTimeDelta / 3600 * fCunsumptionFactor;
        }
        else
        {
            m_fFuelUsed += m_fFuelConsumption * (m_fMoveSum / 1000) * fCunsumptionFactor;
        }

        float fSpeedDelta = xVehicle.m_fSpeed - m_fSpeedLast;
        float fAcceleration = fSpeedDelta / fTimeDelta;

        float fFuelConsumptionTarget = m_fFuelConsumption;
        if (m_fMoveSum < 0.1f)
        {
            fFuelConsumptionTarget = IdleFuelUsage;
        }
        else
        if (fAcceleration < 0)
        {
            // While decelerating, the target falls by FuelConsumptionDrop per second and is
            // clamped at MinFuelUsage.
            fFuelConsumptionTarget -= FuelConsumptionDrop*fTimeDelta; // clutch transmission..
            if (fFuelConsumptionTarget < MinFuelUsage)
            {
                fFuelConsumptionTarget = MinFuelUsage;
            }
        }
        else
        {
            // Acceleration is scaled by CurveTopAcceleration: 10 / 20 = 0.5, where the
            // FuelUsageCurve key gives 0.3. Both curve values go to eMath.Blend over speeds 0 to
            // TopSpeed, and the result is multiplied by MaxFuelUsage.
            float fCurveValue = FuelUsageCurve.Evaluate(fAcceleration/CurveTopAcceleration);
            float fCurveValueTopSpeed = FuelUsageCurveTopSpeed.Evaluate(fAcceleration / CurveTopAcceleration);

            fFuelConsumptionTarget = eMath.Blend(xVehicle.m_fSpeed, 0, xVehicle.TopSpeed, fCurveValue, fCurveValueTopSpeed, false) * MaxFuelUsage;
        }

        // The tank drain uses the rate from before smoothing. Rate 10 over movement 50 removes
        // 0.005, and the tank is clamped at 0.
        xVehicle.m_xGameVehicle.m_fFuel -= m_fFuelConsumption*m_fMoveSum/100000;
        if (xVehicle.m_xGameVehicle.m_fFuel < 0)
        {
            xVehicle.m_xGameVehicle.m_fFuel = 0;
        }

        // Moves 30% of the way to the target each interval, so 10 heading toward 20 becomes 13.
        m_fFuelConsumption += (fFuelConsumptionTarget - m_fFuelConsumption) * 0.3f;

        m_fSpeedLast = xVehicle.m_fSpeed;
        m_fTimeLast = fTime;

        m_fMoveSum = 0;

    }

    /// <summary>
    /// m_fTimeLast and m_fSpeedLast are not restored, so the first interval after loading is
    /// measured from their current values.
    /// </summary>
    public void LoadData(FuelConsumptionData fuelConsumptionData)
    {
        m_fFuelConsumption = fuelConsumptionData.fuelConsumption;
        m_fFuelUsed = fuelConsumptionData.fuelUsed;
        m_fDistance = fuelConsumptionData.distance;
        m_fAvgFuelConsumption = fuelConsumptionData.avgFuelConsumption;
        m_fMoveSum = fuelConsumptionData.moveSum;
    }

    public FuelConsumptionData GetSaveData() {
        return new FuelConsumptionData {
            version = 0,
            fuelConsumption = m_fFuelConsumption,
            fuelUsed = m_fFuelUsed,
            distance = m_fDistance,
            avgFuelConsumption = m_fAvgFuelConsumption,
            moveSum = m_fMoveSum
        };
    }

};
