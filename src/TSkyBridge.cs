/*
 * Drives a boarding bridge in two modes through Update. In AI mode, started by AIStart or
 * AIStartBack, AIUpdate moves the bridge toward or away from a point offset from the plane over a
 * random 90 to 119 seconds, blending orientation, control orientation and extended length, and
 * AIStop ends the motion. In manual mode, Update turns m_fSpeed, m_fLift and
 * m_fMovementOrientation into wheel torque, steering and lift. Once the bridge's action point
 * satisfies the active task's target, manual mode finishes the task. m_bDone halts all updates
 * until a start call clears it.
 */
using System;
using UnityEngine;

public class TSkyBridge
{
    public TSkyBridge()
    {
    }

    /// <summary>
    /// Takes the plane-side target and flight task, sets the bridge moving toward the plane, and
    /// starts the timer at zero with the current rest length as the initial extension.
    /// </summary>
    public void AIStart(Transform xTarget, TFlightTask xFlightTask)
    {
        m_xSkyBridge.Immobilize(true);
        m_bAI = true;
        m_xAITarget = xTarget;
        m_xSkyBridge.m_bActive = true;
        m_fExtendedLength = m_xSkyBridge.m_xInitialPos.magnitude;
        m_fAITime = 0f;
        // Unity's integer Random.Range excludes the upper bound, so the duration is a whole number
        // from 90 to 119.
        m_fAIduration = (float)UnityEngine.Random.Range(90, 120);
        m_xSkyBridge.Rotate.enabled = true;
        m_xSkyBridge.Nivelate.enabled = true;
        m_xFlightTask = xFlightTask;
        m_bAIMoveToPlane = true;
        m_bDone = false;
        m_bAIactive = true;
    }

    /// <summary>
    /// Reverses the motion back to rest. It keeps the flight task and target from the last AIStart
    /// or LinkData, because AIUpdate still reads both.
    /// </summary>
    public void AIStartBack()
    {
        m_xSkyBridge.Immobilize(true);
        m_bAI = true;
        m_xSkyBridge.m_bActive = true;
        m_fExtendedLength = m_xSkyBridge.m_xInitialPos.magnitude;
        m_fAITime = 0f;
        m_fAIduration = (float)UnityEngine.Random.Range(90, 120);
        m_xSkyBridge.Rotate.enabled = true;
        m_xSkyBridge.Nivelate.enabled = true;
        m_bAIMoveToPlane = false;
        m_bDone = false;
        m_bAIactive = true;
    }

    /// <summary>
    /// Setting m_bDone makes Update return early from now on, which freezes the bridge until
    /// AIStart or AIStartBack clears it.
    /// </summary>
    public void AIStop()
    {
        m_xSkyBridge.Immobilize(true);
        m_bAI = false;
        m_xSkyBridge.m_bActive = false;
        m_xSkyBridge.Rotate.enabled = false;
        m_xSkyBridge.Nivelate.enabled = false;
        m_bDone = true;
        m_bAIactive = false;
    }

    private void AIUpdate(float fdt)
    {
        // The timer grows by fdt and is clamped at the duration. For example, with a duration of
        // 100, a time of 99.8 and fdt 0.5, the timer ends at 100.
        if (m_fAITime < m_fAIduration)
        {
            m_fAITime += fdt;
            if (m_fAITime >= m_fAIduration)
            {
                m_fAITime = m_fAIduration;
            }
        }
        // The motion aborts as soon as there is no task or the task's flight has no plane, so
        // m_xAITarget is never read without a plane.
        if (m_xFlightTask == null || m_xFlightTask.m_xFlight.m_xPlane == null)
        {
            AIStop();
            return;
        }

        Vector3 vAimPoint = m_xAITarget.position;
        // The aim point sits 3 units behind and 3 units to the left of the target in the plane's
        // own axes.
        vAimPoint -= m_xFlightTask.m_xFlight.m_xPlane.transform.right * 3f;
        vAimPoint -= m_xFlightTask.m_xFlight.m_xPlane.transform.forward * 3f;
        Vector3 vBridgeToAim = vAimPoint - m_xSkyBridge.transform.position;
        // The result is the yaw still needed relative to the bridge's current heading.
        float fYawToAim = Mathf.Atan2(vBridgeToAim.x, vBridgeToAim.z) * Mathf.Rad2Deg - m_xSkyBridge.transform.eulerAngles.y;
        Vector3 vDriveToAim = vAimPoint - m_xSkyBridge.m_xBodyDrive.transform.position;
        // This angle is measured from the x axis, while fYawToAim is a heading measured from z, so
        // the two are converted differently below.
        float fDriveToAimAngle = Mathf.Atan2(vDriveToAim.z, vDriveToAim.x) * Mathf.Rad2Deg;
        Debug.DrawLine(m_xSkyBridge.m_xBodyDrive.transform.position, vAimPoint, Color.red);
        Debug.DrawLine(m_xSkyBridge.transform.position, vAimPoint, Color.blue);
        Debug.DrawLine(vAimPoint, vAimPoint + Vector3.up * 5f, Color.green);
        // Counting up when moving to the plane and down from the duration when moving back lets
        // the same Blend calls play the motion forward or in reverse.
        float fBlendTime = m_bAIMoveToPlane ? m_fAITime : (m_fAIduration - m_fAITime);
        // Orientation uses the first half of the duration, control orientation the first third,
        // and the extended length the whole duration.
        m_fOrientation = eMath.Blend(fBlendTime, 0f, m_fAIduration / 2f, 0f, fYawToAim, true);
        m_fWheelRotation = -90f - fDriveToAimAngle;
        float fLiftDirection = -90f - fYawToAim;
        m_fControlOrientation = eMath.Blend(fBlendTime, 0f, m_fAIduration / 3f, 0f, fLiftDirection, true);
        m_fExtendedLength = eMath.Blend(fBlendTime, 0f, m_fAIduration, m_xSkyBridge.m_xInitialPos.magnitude, vDriveToAim.magnitude, true);
        if (m_fAITime >= m_fAIduration)
        {
            AIStop();
        }
    }

    /// <summary>
    /// Update does nothing while m_bDone is set. Otherwise it runs AI steering when m_bAI is set,
    /// or manual driving when it is not.
    /// </summary>
    public void Update(float fDt)
    {
        if (m_bDone)
        {
            return;
        }
        if (m_bAI)
        {
            AIUpdate(fDt);
        }
        else
        {
            m_bDone = false;
            // The bridge counts as docked only when a flight task exists, its active area exists,
            // that area has an action target, and the target accepts the bridge's action point.
            if (m_xFlightTask != null && m_xFlightTask.GetActiveArea() != null && m_xFlightTask.GetActiveArea().m_xActionTarget && m_xFlightTask.GetActiveArea().m_xActionTarget.CheckTarget(m_xSkyBridge.m_xActionPoint))
            {
                m_bDone = true;
                // On arrival, the wheel's drive is cut and its brake is set before the task is
                // marked ready, the gate form opens, and the bridge task stops.
                m_xSkyBridge.m_xWheel.motorTorque = 0f;
                m_xSkyBridge.m_xWheel.brakeTorque = 100f;
                m_xFlightTask.GetActiveTask().SetStatus(ETaskStatus.ReadyToPerformTask);
                m_xFlightTask.GetActiveTask().ActivateGateForm();
                m_xSkyBridge.StopSkyBridgeTask();
            }
            else
            {
                Vector3 velocity = m_xSkyBridge.m_xBodyDrive.velocity;
                if (m_xSkyBridge.m_xWheel != null)
                {
                    m_xSkyBridge.m_xWheel.steerAngle = m_fMovementOrientation - m_fOrientation;
                    // Torque is proportional to the shortfall between the commanded speed and the
                    // actual speed, signed by direction. For example, m_fSpeed 2 at velocity 0.5
                    // gives 225, and m_fSpeed -2 gives -225.
                    m_xSkyBridge.m_xWheel.motorTorque = Mathf.Sign(m_fSpeed) * (Mathf.Abs(m_fSpeed) - velocity.magnitude) * 150f;
                    float brakeTorque = 0f;
                    // A command near zero brakes hard. Moving faster than commanded brakes
                    // lightly, and otherwise the brake is released.
                    if (Mathf.Abs(m_fSpeed) < 0.1f)
                    {
                        brakeTorque = 100f;
                    }
                    else if (Mathf.Abs(m_fSpeed) < velocity.magnitude)
                    {
                        brakeTorque = 1f;
                    }
                    m_xSkyBridge.m_xWheel.brakeTorque = brakeTorque;
                }
                m_xSkyBridge.m_xLiftJoint.targetPosition = new Vector3(0f, m_fLift, 0f);
                Vector3 vBridgeToDrive = m_xSkyBridge.m_xBodyDrive.transform.position - m_xSkyBridge.transform.position;
                m_fExtendedLength = (m_xSkyBridge.Drive.transform.position - m_xSkyBridge.transform.position).magnitude;
                // This converts the x-based Atan2 angle to a heading from z. A drive straight
                // along +z gives 90 - 90 = 0, and along +x gives 90.
                m_fOrientation = 90f - Mathf.Atan2(vBridgeToDrive.z, vBridgeToDrive.x) * Mathf.Rad2Deg;
            }
        }
    }

    public void LoadData(GameSkyBridgeData gameSkyBridgeData)
    {
        m_fExtendedLength = gameSkyBridgeData.extendedLength;
        m_fOrientation = gameSkyBridgeData.orientation;
        m_fMovementOrientation = gameSkyBridgeData.movementOrientation;
        m_fControlOrientation = gameSkyBridgeData.controlOrientation;
        m_fLift = gameSkyBridgeData.lift;
        m_fWheelRotation = gameSkyBridgeData.wheelRotation;
        m_fSpeed = gameSkyBridgeData.speed;
        m_bDone = gameSkyBridgeData.done;
        m_bAI = gameSkyBridgeData.ai;
        m_bAIactive = gameSkyBridgeData.aiActive;
        m_bAIMoveToPlane = gameSkyBridgeData.aiMoveToPlane;
        m_fAITime = gameSkyBridgeData.aiTime;
        m_fAIduration = gameSkyBridgeData.aiDuration;
    }

    /// <summary>
    /// The AI target is saved as its ActionArea and restored here as that area's action target
    /// transform.
    /// </summary>
    public void LinkData(TGameState gameState, GameSkyBridgeData gameSkyBridgeData)
    {
        m_xFlightTask = gameState.GetItemForGuid<TFlightTask>(gameSkyBridgeData.flightTaskGuid, null);
        ActionArea xTargetArea = gameState.GetItemForGuid<ActionArea>(gameSkyBridgeData.aiActionAreaTargetGuid, null);
        if (xTargetArea != null)
        {
            m_xAITarget = xTargetArea.m_xActionTarget.transform;
        }
    }

    public GameSkyBridgeData GetSaveData()
    {
        GameSkyBridgeData result = new GameSkyBridgeData();
        result.version = 0;
        result.extendedLength = this.m_fExtendedLength;
        result.orientation = this.m_fOrientation;
        result.movementOrientation = this.m_fMovementOrientation;
        result.controlOrientation = this.m_fControlOrientation;
        result.lift = this.m_fLift;
        result.wheelRotation = this.m_fWheelRotation;
        result.speed = this.m_fSpeed;
        if (this.m_xFlightTask != null)
        {
            result.flightTaskGuid = this.m_xFlightTask.m_xLinkId.m_sId;
        }
        result.done = this.m_bDone;
        result.ai = this.m_bAI;
        result.aiActive = this.m_bAIactive;
        result.aiMoveToPlane = this.m_bAIMoveToPlane;
        // A target is saved only if its transform has an ActionArea above it. Otherwise no target
        // guid is written, and LinkData leaves m_xAITarget unset.
        if (this.m_xAITarget != null)
        {
            ActionArea xTargetArea = this.m_xAITarget.GetComponentInParent<ActionArea>();
            if (xTargetArea != null)
            {
                result.aiActionAreaTargetGuid = xTargetArea.m_xLinkId.m_sId;
            }
        }
        result.aiTime = this.m_fAITime;
        result.aiDuration = this.m_fAIduration;
        return result;
    }

    public float m_fExtendedLength;

    public float m_fOrientation;

    public float m_fMovementOrientation;

    public float m_fControlOrientation;

    public float m_fLift;

    public float m_fWheelRotation;

    public SkyBridge m_xSkyBridge;

    public float m_fSpeed;

    public TFlightTask m_xFlightTask;

    public bool m_bDone;

    public bool m_bAI;

    public bool m_bAIactive;

    public bool m_bAIMoveToPlane = true;

    public Transform m_xAITarget;

    public float m_fAITime;

    public float m_fAIduration;
}
