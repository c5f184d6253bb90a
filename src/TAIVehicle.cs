/*
 * Drives one AI vehicle along a road path made of TNavigationPiece objects. NavigateTo asks
 * RoadNavigation for a smooth path starting at the vehicle's axle, NavigationStart enables
 * driving, and Update is called each frame to set speed, advance along the path and place the body
 * and its trailers. Progress is kept as a piece index plus an offset inside that piece, with the
 * summed length of earlier pieces beside it, and NextDriveSegment carries overflow from piece to
 * piece and marks the end. When the game waits for its next task, or the vehicle stands still for
 * IDLE_TIMEOUT_S, it is jumped to the path end or to a free later piece. VehicleDetectionTest
 * rates another vehicle as a speed limit, and GetSaveData, LoadData and LinkData store and restore
 * the state.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class TAIVehicle
{
    const bool USE_VEHICLE_COLLISION_AVOIDANCE = true;
    const float IDLE_TIMEOUT_S = 120.0f; // 2 minutes of not moving triggers respawn
    /// <summary>
    /// Physics layer index; Respawn turns it into the mask 1 &lt;&lt; 8 = 256 for its overlap test.
    /// </summary>
    const int LAYER_CAR = 8;
    /// <summary>
    /// Pieces of the current route in driving order; null until a path is found or loaded. Most
    /// methods index it without a null check, so a path must be set before they run.
    /// </summary>
    public TNavigationPiece[] m_axPath = null;
    /// <summary>
    /// Sum of Length() over all pieces, recomputed whenever m_axPath is replaced or extended.
    /// </summary>
    public float m_fPathLength = 0.0f;
    /// <summary>
    /// Summed length of the pieces before m_iSegmentIndex, so m_fPathPos + m_fSegmentPos is the
    /// distance driven along the whole path.
    /// </summary>
    public float m_fPathPos = 0.0f;
    /// <summary>
    /// Set by the caller before NavigateTo; flips the start direction of the search and makes
    /// Update face the body against the path direction.
    /// </summary>
    public bool m_bReverse = false;
    /// <summary>
    /// True once a path was found; together with m_bDriving it gates Update, TargetSpeed and
    /// CanBrake.
    /// </summary>
    public bool m_bValid = false;
    public bool m_bDriving = false;
    /// <summary>
    /// Distance between the world positions of the front and rear axles, used as the gap between
    /// the front path sample and the rear point.
    /// </summary>
    public float m_fVehicleLength = 0.0f;
    /// <summary>
    /// Absolute local z of the rear axle, that is its distance from the vehicle origin along the
    /// body axis; added back when the origin is placed from the rear point.
    /// </summary>
    public float m_fVehicleReadAxisLength = 0.0f;
    public float m_fSteering = 0.0f;
    /// <summary>
    /// When set, Update brakes at the normal brake time instead of accelerating.
    /// </summary>
    public bool m_bStop = false;
    /// <summary>
    /// Taken from the navigation settings or the vehicle's TopSpeed; Update turns speeds into
    /// distance with eMath.fKmh2ms.
    /// </summary>
    public float m_fTopSpeed = 0.0f;
    public float m_fSpeed = 0.0f;
    /// <summary>
    /// Set when the end of the path is reached or jumped to; Reset clears it.
    /// </summary>
    public bool m_bDone = true;
    /// <summary>
    /// Scale on m_fTopSpeed recomputed at the end of each Update from upcoming turns, kept between
    /// MinDriveSpeed / m_fTopSpeed and 1, then lowered near the goal down to no less than 0.01.
    /// </summary>
    public float m_fTargetSpeedFactor = 1.0f;
    /// <summary>
    /// Rear reference point on the ground; Update derives the new heading from it and then rewrites
    /// it a vehicle length behind the front sample.
    /// </summary>
    public Vector3 m_vPosition = new Vector3();
    /// <summary>
    /// Index of the piece being driven; m_fSegmentPos is the offset into it and m_fSegmentLength
    /// caches that piece's Length().
    /// </summary>
    public int m_iSegmentIndex = 0;
    public float m_fSegmentLength = 0.0f;
    public float m_fSegmentPos = 0.0f;
    /// <summary>
    /// Set through Obstacle; makes Update brake with a quarter of the normal brake time.
    /// </summary>
    public bool m_bObstacle = false;
    /// <summary>
    /// Set by BlockedBy when this vehicle must stop for another one, cleared when both sides report
    /// a full stop.
    /// </summary>
    public bool m_bBlocked = false;
    /// <summary>
    /// Transform to keep behind; Update brakes within 20 units of it and, unless m_bFollowAI is
    /// set, also when it is over 200 units away or not roughly ahead.
    /// </summary>
    public Transform m_xFollow = null;
    public bool m_bFollowAI = false;
    /// <summary>
    /// Vehicle being driven; set by NavigateTo and read by nearly every other method.
    /// </summary>
    public AIVehicle m_xAIVehicle = null;
    /// <summary>
    /// Must be assigned before Update runs, since Update calls HandleCollision on it directly.
    /// </summary>
    public VehicleCollisionAvoidanceHelper m_xHelper = null;
    /// <summary>
    /// Marks a drive whose arrival sets the game vehicle to Parked when it has a parking space;
    /// cleared on arrival.
    /// </summary>
    public bool m_bCustomNavigate = false;
    /// <summary>
    /// Cleared when Update finds the AI not valid or not driving, while moving, and by
    /// SimulateDrive and Respawn; reaching IDLE_TIMEOUT_S triggers Respawn.
    /// </summary>
    float idleTimeS = 0.0f; // accumulated seconds of continuous stillness

    /// <summary>
    /// Only its extents are read, as the half-size of the Respawn overlap box; not part of the
    /// saved data.
    /// </summary>
    Bounds vehicleBounds = new Bounds(); // full bounding box of vehicle colliders (cached on NavigateTo)
    
	public TAIVehicle()
    {
	
	}

    /// <summary>
    /// Zero unless a valid path is being driven; otherwise the top speed scaled by the turn and
    /// goal factor, e.g. 60 * 0.5 = 30.
    /// </summary>
    public float TargetSpeed { get { if (m_bValid && m_bDriving) return m_fTopSpeed * m_fTargetSpeedFactor; return 0f; } }
    public bool CanBrake { get { return m_bValid && m_bDriving; } }

    /// <summary>
    /// Pass bFollowAI when following another AI vehicle: Update then skips the far-distance and
    /// direction brakes and only brakes when close.
    /// </summary>
    public void SetFollow(Transform xFollow, bool bFollowAI = false) { m_xFollow = xFollow; m_bFollowAI = bFollowAI; }

	/// <summary>
	/// Clears drive progress and flags but keeps m_bReverse, m_fTopSpeed, m_xFollow, m_bObstacle
	/// and m_xAIVehicle. m_bDone becomes false, so a reset AI counts as not done until a path ends.
	/// </summary>
	public void Reset()
	{
        m_bValid = false;
        m_bDriving = false;
        m_bStop = false;
        m_bDone = false;
        m_fSpeed = 0.0f;
        m_axPath = null;
        m_iSegmentIndex = 0;
        m_fSegmentLength = 0.0f;
        m_fSegmentPos = 0.0f;
        m_bBlocked = false;
        m_bCustomNavigate = false;
    }

    public void Obstacle(bool bObstacle)
    {
        m_bObstacle = bObstacle;
    }

    /// <summary>
    /// Plans a new path from the vehicle's axle to vPosTarget and prepares driving from its start,
    /// returning false when inputs are null or no path is found. It writes the start direction and
    /// minimum turning radius into xSettings before the search. m_bDriving stays false, so
    /// NavigationStart must follow before Update moves anything.
    /// </summary>
    public bool NavigateTo(AIVehicle xAIVehicle, RoadNavigation xNavigation, Vector3 vPosFrom, Vector3 vPosTarget, TRoadNavigationSettings xSettings)
    {
        // Reset runs first, so a failed call leaves the AI invalid and not driving.
        this.Reset();

        if (xNavigation == null || xAIVehicle == null)
            return false;

        m_fVehicleLength = (xAIVehicle.AxisFront.transform.position - xAIVehicle.AxisRear.transform.position).magnitude;
        m_fVehicleReadAxisLength = Mathf.Abs(xAIVehicle.AxisRear.transform.localPosition.z);

        // In reverse the front axle's local position is subtracted and the search starts facing
        // backwards; otherwise the rear axle's local position is added and it starts facing
        // forwards.
        if (m_bReverse)
        {
            vPosFrom -= xAIVehicle.AxisFront.transform.localPosition;
            xSettings.m_vStartDirection = -xAIVehicle.transform.forward;
        }
        else
        {
            vPosFrom += xAIVehicle.AxisRear.transform.localPosition;
            xSettings.m_vStartDirection = xAIVehicle.transform.forward;
        }

        // Drops the start point onto the ground; it also becomes the first m_vPosition.
        vPosFrom = MainGame.PutOnGround(vPosFrom, true);
        m_vPosition = vPosFrom;

        xSettings.m_fMinTurningRadius = xAIVehicle.MinTurningRadius;

        // null means no route was found; m_bValid then stays false from Reset.
        m_axPath = xNavigation.FindSmoothPath(vPosFrom, vPosTarget, xSettings);

        if (m_axPath == null)
            return false;

        // The total feeds Update's goal slowdown and NextDriveSegment's end clamp.
        m_fPathLength = 0.0f;

        foreach (TNavigationPiece xPiece in m_axPath)
            m_fPathLength += xPiece.Length();

        m_bValid = true;
        m_bDriving = false;

        m_xAIVehicle = xAIVehicle;
        // Cache the full bounding box of all vehicle colliders (root + all children)
        if (m_xAIVehicle != null)
        {
            Collider[] xVehicleColliders = m_xAIVehicle.GetComponentsInChildren<Collider>();
            if (xVehicleColliders != null && xVehicleColliders.Length > 0)
            {
                // Bounds start at the first collider's center with zero size, and Encapsulate grows
                // them to the colliders. The extents are later used as the half-size of the respawn
                // overlap box.
                vehicleBounds.center = xVehicleColliders[0].bounds.center;
                vehicleBounds.extents = Vector3.zero;
                for (int i = 0; i < xVehicleColliders.Length; i++)
                    vehicleBounds.Encapsulate(xVehicleColliders[i].bounds);
            }
            else
            {
                vehicleBounds.extents = Vector3.one;
            }
        }
        else
        {
            vehicleBounds.extents = Vector3.one;
        }
        // A positive settings speed overrides the vehicle's own TopSpeed.
        m_fTopSpeed = xSettings.m_fTopSpeed > 0.0f ? xSettings.m_fTopSpeed : m_xAIVehicle.TopSpeed;

        // Starts at piece 0, offset 0; zero-length leading pieces are skipped by the recursion in
        // NextDriveSegment.
        NextDriveSegment(true);

        return true;
    }

    /// <summary>
    /// Extends the current route with a new search from the end of the last piece, using its end
    /// tangent as start direction. It needs an earlier successful NavigateTo and leaves the segment
    /// index, offset, m_bDone and m_bDriving as they are, so a vehicle already driving carries on
    /// into the added pieces.
    /// </summary>
    public bool NavigateToAdd(RoadNavigation xNavigation, Vector3 vPosTarget, TRoadNavigationSettings xSettings)
    {
        if (xNavigation == null || m_xAIVehicle == null)
            return false;

        m_fVehicleLength = (m_xAIVehicle.AxisFront.transform.position - m_xAIVehicle.AxisRear.transform.position).magnitude;
        m_fVehicleReadAxisLength = Mathf.Abs(m_xAIVehicle.AxisRear.transform.localPosition.z);

        // Pieces are 2D; Vec3D lifts the end point with 0 as third argument for the search.
        Vector2 vPosFrom = m_axPath[m_axPath.Length - 1].PositionEnd();

        xSettings.m_fMinTurningRadius = m_xAIVehicle.MinTurningRadius;
        xSettings.m_vStartDirection = eMath.Vec3D(m_axPath[m_axPath.Length - 1].TangentEnd(), 0.0f);

        TNavigationPiece[] axAddPath = xNavigation.FindSmoothPath(eMath.Vec3D(vPosFrom, 0.0f), vPosTarget, xSettings);

        if (axAddPath == null)
            return false;

        // Old pieces stay first and keep their indices, so m_iSegmentIndex and m_fPathPos remain
        // valid.
        List<TNavigationPiece> axPathList = new List<TNavigationPiece>(m_axPath);

        foreach (TNavigationPiece xPiece in axAddPath)
            axPathList.Add(xPiece);

        m_axPath = axPathList.ToArray();

        if (m_axPath == null)
            return false;

        m_fPathLength = 0.0f;

        foreach (TNavigationPiece xPiece in m_axPath)
            m_fPathLength += xPiece.Length();

        return true;
    }
	
	/// <summary>
	/// Moves on while the offset overruns the current piece and returns true only when the last
	/// piece is passed, after pinning the state to the path end. With bReset it starts at piece 0
	/// instead of advancing.
	/// </summary>
	bool NextDriveSegment(bool bReset = false)
    {
        // End reached: not driving, done, offset set to the end of the last piece and m_fPathPos
        // to the full length.
        if (!bReset && m_iSegmentIndex >= m_axPath.Length - 1)
        {
            m_bDriving = false;
            m_bDone = true;
            m_iSegmentIndex = m_axPath.Length - 1;
            m_fSegmentLength = m_axPath[m_iSegmentIndex].Length();
            m_fSegmentPos = m_fSegmentLength;
            m_fPathPos = m_fPathLength;
            if (m_bCustomNavigate)
            {
                if (m_xAIVehicle.m_xVehicle != null && m_xAIVehicle.m_xVehicle.m_xGameVehicle.m_xParkingSpace != null)
                    m_xAIVehicle.m_xVehicle.m_xGameVehicle.m_eStatus = EVehicleStatus.Parked;
                m_bCustomNavigate = false;
            }
            return true;
        }

        if (bReset)
        {
            m_iSegmentIndex = 0;
            m_fSegmentPos = 0.0f;
            m_fPathPos = 0.0f;
        }
        else
        {
            // Overflow carries over: 12 units driven on a 10-unit piece start the next piece at
            // offset 2.
            m_fSegmentPos -= m_fSegmentLength;
            m_fPathPos += m_axPath[m_iSegmentIndex].Length();
            m_iSegmentIndex++;
        }

        m_fSegmentLength = m_axPath[m_iSegmentIndex].Length();

        // If the overflow also exceeds the new piece, recurse; a 0-length piece is skipped the
        // same way.
        if (m_fSegmentPos >= m_fSegmentLength)
            return NextDriveSegment();

        return false;
    }
	
    /// <summary>
    /// Starts driving a planned path and does nothing unless NavigateTo succeeded. While the game
    /// waits for the next task the vehicle is placed at the end at once.
    /// </summary>
    public void NavigationStart()
    {
        if (!m_bValid || m_xAIVehicle == null)
            return;
        m_bDriving = true;
        m_bStop = false;

        if (MainGame.me.m_bWaitUntilNextTask)
            SimulateDrive();
    }

    /// <summary>
    /// Places the vehicle at the current offset: the sampled point is the front, the rear point
    /// lies m_fVehicleLength back along the tangent, and the body origin sits
    /// m_fVehicleReadAxisLength ahead of the rear, lowered by the rear axle's local height. In
    /// reverse the body faces against the tangent.
    /// </summary>
    public void SetupFinalPosition()
    {
        Vector3 vPos = MainGame.PutOnGround(GetSegmentOffset(0.0f), true);
        Vector3 vTangent = GetSegmentOffsetTangent(0.0f);
        Vector3 vNTangent = vTangent.normalized;

        m_vPosition = vPos - vNTangent * m_fVehicleLength;
        m_fSteering = Mathf.Atan2(vTangent.z, vTangent.x);
        if (float.IsNaN(m_fSteering))
            m_fSteering = 0.0f;

        m_xAIVehicle.transform.position = m_vPosition - Vector3.up * m_xAIVehicle.AxisRear.transform.localPosition.y + vNTangent * m_fVehicleReadAxisLength;
        m_xAIVehicle.transform.forward = (m_bReverse ? -vNTangent : vNTangent);
        m_fSteering = 0.0f;
    }

    /// <summary>
    /// Finishes the drive at once; used while the game waits for the next task and as Respawn's
    /// last resort.
    /// </summary>
    public void SimulateDrive()
    {
        // Jumps to the last piece and places the vehicle there. m_fSegmentPos is set to the piece
        // length, so the sampled point is the path end.
        m_iSegmentIndex = m_axPath.Length - 1;
        m_fSegmentLength = m_axPath[m_iSegmentIndex].Length();
        m_fSegmentPos = m_fSegmentLength;
        m_fPathPos = m_fPathLength;
        SetupFinalPosition();
        m_bDone = true;
        m_bDriving = false;
        idleTimeS = 0.0f;
        // Same parking rule as the end case of NextDriveSegment.
        if (m_bCustomNavigate)
        {
            if (m_xAIVehicle.m_xVehicle != null && m_xAIVehicle.m_xVehicle.m_xGameVehicle.m_xParkingSpace != null)
                m_xAIVehicle.m_xVehicle.m_xGameVehicle.m_eStatus = EVehicleStatus.Parked;
            m_bCustomNavigate = false;
        }
    }

    /// <summary>
    /// Post-processes a speed limit: values between 0 and 2 become 0, a full stop, e.g. 1.5 gives
    /// 0. In test mode that value is returned directly; otherwise the other vehicle's AI is asked,
    /// in test mode, how it rates this one. If both give 0, this side clears m_bBlocked and returns
    /// -1 instead of stopping; if only this side gives 0, m_bBlocked is set.
    /// </summary>
    float BlockedBy(Vehicle xVehicle2, float fValue, bool bPlayer, bool bTest)
    {
        if (fValue > 0.0f && fValue < 2.0f)
            fValue = 0.0f;

        if (bTest)
            return fValue;

        float xFactor = xVehicle2.m_xAIVehicle.m_xGameAIVehicle.VehicleDetectionTest(this.m_xAIVehicle.m_xVehicle, false, true);

        if (fValue == 0.0f && xFactor == 0.0f)
        {
            m_bBlocked = false;
            return -1.0f;
        }

        if (fValue == 0.0f)
            m_bBlocked = true;

        return fValue;
    }

    /// <summary>
    /// Rates another vehicle as a limit for this one: -1 means no limit, 0 means stop, a positive
    /// value a speed to keep. Nothing is rated above working speed 20 or for a null vehicle, and
    /// only the bPlayer path computes a value; otherwise -1 passes through BlockedBy.
    /// </summary>
    public float VehicleDetectionTest(Vehicle xVehicle2, bool bPlayer = false, bool bTest = false)
    {
        if (MainGame.me.Game.GetCurrentWorkingSpeed() > 20.0f)
            return -1.0f;

        if (xVehicle2 == null)
            return -1.0f;

        float fValue = -1.0f;

        if (bPlayer)
        {
            // Only vehicles within 50 units are rated.
            Vector3 v1 = xVehicle2.transform.position - m_xAIVehicle.transform.position;
            float xDist = v1.magnitude;
            if (xDist < 50.0f)
            {
                // f1 is positive when the other vehicle lies ahead; f2 is the negated dot of both
                // forward vectors, so it is positive when the headings point towards each other.
                float f1 = Vector3.Dot(v1.normalized, m_xAIVehicle.transform.forward);
                float f2 = -Vector3.Dot(xVehicle2.transform.forward, m_xAIVehicle.transform.forward);

                if (bPlayer)
                {
                    if (f2 > 0.9f || f2 < 0.9f)
                    {
                        Vector3 v3 = m_xAIVehicle.transform.position;
                        Vector3 d3 = xVehicle2.transform.forward;
                        Vector3 r3 = xVehicle2.transform.right;
                        Vector3 v4 = xVehicle2.transform.position;
                        Vector3 d4 = xVehicle2.transform.forward;

                        // Both lines lie in the ground plane (x, z): one through this vehicle
                        // along the other's right vector, one through the other vehicle along its
                        // forward vector, so vi is where the other's course crosses that line.
                        Vector2 vs1 = new Vector2(v3.x, v3.z);
                        Vector2 vs2 = new Vector2(v3.x + r3.x, v3.z + r3.z);
                        Vector2 vs3 = new Vector2(v4.x, v4.z);
                        Vector2 vs4 = new Vector2(v4.x + d4.x, v4.z + d4.z);
                        Vector2 vi;

                        if (eMath.LineIntersect2D(vs1, vs2, vs3, vs4, out vi))
                        {
                            Debug.DrawLine(m_xAIVehicle.transform.position, new Vector3(vi.x, 0.2f, vi.y), Color.blue);

                            // The crossing distance decides. For a vehicle length of 5: under 4
                            // stops, over 10 is no limit, and 4 to 10 gives half of m_fTopSpeed;
                            // for longer vehicles, crossings from 4 up to 0.7 lengths fall through
                            // to the distance check below.
                            float f5 = (vi - vs1).magnitude;
                            if (f5 < 4.0f)
                                return BlockedBy(xVehicle2, 0.0f, bPlayer, bTest);
                            else if (f5 > this.m_xAIVehicle.m_fVehicleLength * 2.0f)
                                return -1.0f;
                            else if (f5 > this.m_xAIVehicle.m_fVehicleLength * 0.7f)
                                return BlockedBy(xVehicle2, this.m_fTopSpeed / 2.0f, bPlayer, bTest);
                        }
                    }

                    // A vehicle closer than length + 7 stops this one, e.g. 12 units for length 5.
                    if (xDist < m_xAIVehicle.m_fVehicleLength + 2.0f + 5.0f)
                        return BlockedBy(xVehicle2, 0.0f, bPlayer, bTest);
                }

                // Other vehicle ahead: when oncoming and within about 60 degrees of the heading
                // (f1 > 0.5), Blend gets distance range 10–20 and speed range 0 to the other's top
                // speed; when driving the same way, distance range 10–30 and speed range from the
                // other's current speed to this top speed.
                if (f1 > 0.0f)
                {
                    if (f2 > 0.0f && f1 > 0.5f)
                    {
                        fValue = eMath.Blend(xDist, 10.0f, 20.0f, 0, (float)xVehicle2.TopSpeed, true);
                        Debug.DrawLine(xVehicle2.transform.position, this.m_xAIVehicle.transform.position, Color.red);
                    }
                    if (f2 < 0.0f)
                    {
                        fValue = eMath.Blend(xDist, 10.0f, 30.0f, xVehicle2.m_fSpeed, this.m_fTopSpeed, true);
                        Debug.DrawLine(xVehicle2.transform.position, this.m_xAIVehicle.transform.position, Color.green);
                    }
                }
            }
        }

        return BlockedBy(xVehicle2, fValue, bPlayer, bTest);
    }

    /// <summary>
    /// Per-frame step: chooses accelerating or braking, advances the offset, respawns after long
    /// stillness, places body and trailers, and finally sets m_fTargetSpeedFactor for the next
    /// frame. It only clears the idle timer unless a valid path is being driven.
    /// </summary>
    public void Update(float fDt)
    {
        if (!m_bValid || !m_bDriving)
        {
            idleTimeS = 0.0f;
            return;
        }

        if (MainGame.me.m_bWaitUntilNextTask)
        {
            SimulateDrive(); // Directly set the vehicle to the destination when the program waits for the next game task.
            return;
        }

        // Target for this frame; the factor comes from the previous Update.
        float fTopSpeed = m_fTopSpeed * m_fTargetSpeedFactor;

        // Collision avoidance may lower the target speed
        m_xHelper.HandleCollision(m_bReverse, ref fTopSpeed);

        if (m_xAIVehicle.drawNavigationPathDebug)
            RoadNavigation.DrawPath(m_axPath, Color.green, 0.5f, 0.25f, 0.0f);

        // Braking starts as soon as speed reaches the target; 5 over it is emergency, e.g. 35
        // against a target of 30.
        bool xAccelerating = m_fSpeed < fTopSpeed;
        bool xBraking = m_fSpeed >= fTopSpeed;
        bool xEmergencyBraking = m_fSpeed >= fTopSpeed + 5.0f;
        float fBrakeTime = m_xAIVehicle.BrakeTime;

        bool xFollowBrake = false;
        if (m_xFollow != null)
        {
            // Measured from the front axle, or from the vehicle origin when no front axle is set.
            Vector3 v1 = m_xFollow.position - (m_xAIVehicle.AxisFront != null ? m_xAIVehicle.AxisFront.transform.position : m_xAIVehicle.transform.position);
            float xDist = v1.magnitude;
            if (xDist < 20.0f)
            {
                bool xStop = true;
                Vehicle xFollowVehicle = m_xFollow.GetComponent<Vehicle>();
                if (xFollowVehicle != null)
                {
                    // Within 20 units the vehicle stops behind the followed one unless that one is
                    // on a flight task whose area accepts its current parking position.
                    if (xFollowVehicle.m_xGameVehicle.m_xTask.m_eTask == EVehicleTask.FlightTask
                        && xFollowVehicle.m_xGameVehicle.m_xTask.m_xFlightTask != null
                        && xFollowVehicle.m_xGameVehicle.m_xTask.m_xFlightTask.GetActiveTask() != null && xFollowVehicle.m_xGameVehicle.m_xTask.m_xFlightTask.GetActiveTask().m_xArea != null
                        && xFollowVehicle.m_xGameVehicle.m_xTask.m_xFlightTask.GetActiveTask().m_xArea.GetArea() != null
                        && xFollowVehicle.m_xGameVehicle.m_xTask.m_xFlightTask.GetActiveTask().m_xArea.GetArea().ValidVehicleParkingPosition(xFollowVehicle))
                    {
                        xStop = false;
                    }
                }

                if (xStop)
                    xFollowBrake = true;
            }

            if (!m_bFollowAI)
            {
                if (xDist > 200.0f)
                    xFollowBrake = true;

                // A dot below 0.6 means the target lies more than about 53 degrees off the
                // heading.
                if (Vector3.Dot(v1.normalized, m_xAIVehicle.transform.forward) < 0.6f)
                    xFollowBrake = true;
            }
        }

        if (m_bStop || xFollowBrake)
        {
            xAccelerating = false;
            xBraking = true;
        }

        // Obstacles and overspeed brake four times as hard, with a quarter brake time.
        if (m_bObstacle || xEmergencyBraking)
        {
            xAccelerating = false;
            xBraking = true;
            fBrakeTime *= 0.25f;
        }

        if (xAccelerating)
        {
            if (m_fSpeed < m_fTopSpeed)
            {
                // Gains m_fTopSpeed per TopSpeedAccelerationTime seconds, e.g. 50 * 0.02 / 10 =
                // 0.1 per 20 ms frame, capped at m_fTopSpeed rather than at this frame's target.
                m_fSpeed += (m_fTopSpeed * fDt) / m_xAIVehicle.TopSpeedAccelerationTime;

                if (m_fSpeed > m_fTopSpeed)
                    m_fSpeed = m_fTopSpeed;
            }
        }
        if (xBraking)
        {
            if (m_fSpeed > 0.0f)
            {
                // Loses m_fTopSpeed per fBrakeTime seconds and never drops below 0.
                m_fSpeed -= (m_fTopSpeed * fDt) / fBrakeTime;

                if (m_fSpeed < 0.0f)
                    m_fSpeed = 0.0f;
            }
        }

        // Front sample before moving; the reverse and slow branches use it to measure how far the
        // front moved.
        Vector3 vPos1 = MainGame.PutOnGround(GetSegmentOffset(m_fVehicleLength), true);

        // Speed is turned into path distance with eMath.fKmh2ms.
        m_fSegmentPos += (m_fSpeed * fDt * eMath.fKmh2ms);

        // Any speed under 0.001 counts as standing, so waiting for a blocker or m_bStop also fills
        // the idle timer.
        if (Mathf.Abs(m_fSpeed) < 0.001f)
        {
            idleTimeS += fDt;
        }
        else
        {
            idleTimeS = 0.0f;
        }

        // Path end reached: the vehicle is snapped to its final pose and the rest of the step is
        // skipped.
        if (m_fSegmentPos >= m_fSegmentLength && NextDriveSegment())
        {
            SetupFinalPosition();
            return;
        }

        // After IDLE_TIMEOUT_S seconds standing still the vehicle is moved ahead along its path.
        if (idleTimeS >= IDLE_TIMEOUT_S)
        {
            Respawn();
            return;
        }

        // Reverse: the rear point is pulled towards the old front sample by the distance the front
        // moved, and the heading runs from there to the new front sample, so the body trails the
        // path like a towed axle instead of copying its tangent.
        if (m_bReverse)
        {
            Vector3 vPos4 = MainGame.PutOnGround(GetSegmentOffset(m_fVehicleLength), true);
            float d4 = (vPos1 - vPos4).magnitude;

            Vector3 vGoal = m_vPosition + (vPos1 - m_vPosition).normalized * d4;
            Vector3 vTangent = vPos4 - vGoal;
            Vector3 vNTangent = vTangent.normalized;

            m_vPosition = vPos4 - vNTangent * m_fVehicleLength;

            // VEHICLE_CONTROL: Move vehicle
            if (m_xAIVehicle.m_xVehicle != null && m_xAIVehicle.m_xVehicle.m_xBody != null)
            {
                // The body faces -vNTangent, and its origin is offset from the rear point by
                // length minus rear axle distance.
                m_xAIVehicle.m_xVehicle.m_xBody.MovePosition(m_vPosition - Vector3.up * m_xAIVehicle.AxisRear.transform.localPosition.y + vNTangent * (m_fVehicleLength - m_fVehicleReadAxisLength));
                m_xAIVehicle.m_xVehicle.m_xBody.MoveRotation(Quaternion.LookRotation(-vNTangent, m_xAIVehicle.transform.up));
            }
            else
            {
                m_xAIVehicle.transform.position = m_vPosition - Vector3.up * m_xAIVehicle.AxisRear.transform.localPosition.y + vNTangent * (m_fVehicleLength - m_fVehicleReadAxisLength);
                m_xAIVehicle.transform.forward = -vNTangent;
            }
        }
        else if (MainGame.me.Game.GetCurrentWorkingSpeed() > 2.0f)
        {
            // Above working speed 2 the heading is the path tangent at the front sample, without
            // the trailing step.
            Vector3 vPos = MainGame.PutOnGround(GetSegmentOffset(m_fVehicleLength), true);
            Vector3 vTangent = GetSegmentOffsetTangent(m_fVehicleLength);
            Vector3 vNTangent = vTangent.normalized;

            m_vPosition = vPos - vNTangent * m_fVehicleLength;
            m_fSteering = Mathf.Atan2(vTangent.z, vTangent.x);
            if (float.IsNaN(m_fSteering))
                m_fSteering = 0.0f;

            // VEHICLE_CONTROL: Move vehicle
            if (m_xAIVehicle.m_xVehicle != null && m_xAIVehicle.m_xVehicle.m_xBody != null)
            {
                m_xAIVehicle.m_xVehicle.m_xBody.MovePosition(m_vPosition - Vector3.up * m_xAIVehicle.AxisRear.transform.localPosition.y + vNTangent * m_fVehicleReadAxisLength);
                m_xAIVehicle.m_xVehicle.m_xBody.MoveRotation(Quaternion.LookRotation(vNTangent, m_xAIVehicle.transform.up));
            }
            else
            {
                m_xAIVehicle.transform.position = m_vPosition - Vector3.up * m_xAIVehicle.AxisRear.transform.localPosition.y + vNTangent * m_fVehicleReadAxisLength;
                m_xAIVehicle.transform.forward = vNTangent;
            }
            m_fSteering = 0.0f;
        }
        else
        {
            // At low working speed the forward case uses the same trailing step as reverse;
            // vPos4r, one unit further ahead, only feeds the steering angle.
            Vector3 vPos1r = MainGame.PutOnGround(GetSegmentOffset(m_fVehicleLength), true);
            Vector3 vPos4r = MainGame.PutOnGround(GetSegmentOffset(m_fVehicleLength + 1.0f), true);

            float d4r = (vPos1 - vPos1r).magnitude;

            Vector3 vGoalR = m_vPosition + (vPos1 - m_vPosition).normalized * d4r;
            Vector3 vTangent = vPos1r - vGoalR;
            Vector3 vNTangent = vTangent.normalized;

            m_vPosition = vPos1r - vNTangent * m_fVehicleLength;

            // VEHICLE_CONTROL: Move vehicle
            if (m_xAIVehicle.m_xVehicle != null && m_xAIVehicle.m_xVehicle.m_xBody != null)
            {
                m_xAIVehicle.m_xVehicle.m_xBody.MovePosition(m_vPosition - Vector3.up * m_xAIVehicle.AxisRear.transform.localPosition.y + vNTangent * m_fVehicleReadAxisLength);
                m_xAIVehicle.m_xVehicle.m_xBody.MoveRotation(Quaternion.LookRotation(vNTangent, m_xAIVehicle.transform.up));
            }
            else
            {
                m_xAIVehicle.transform.position = m_vPosition - Vector3.up * m_xAIVehicle.AxisRear.transform.localPosition.y + vNTangent * m_fVehicleReadAxisLength;
                m_xAIVehicle.transform.forward = vNTangent;
            }

            Vector3 d5r = vPos4r - vPos1r;

            if (d5r.magnitude > 0.1f)
            {
                d5r.Normalize();
                // Steering is the angle in degrees between the path direction just ahead and the
                // body heading, signed by the y of their cross product; a 10-degree bend gives
                // about ±10.
                m_fSteering = Mathf.Acos(Vector3.Dot(d5r, vNTangent)) * Mathf.Rad2Deg * Mathf.Sign(Vector3.Cross(d5r, vNTangent).y);
                if (float.IsNaN(m_fSteering))
                    m_fSteering = 0.0f;
            }
            else
                m_fSteering = 0.0f;
        }

        // Trailer update: sync attached trailer positions and rotations
        if (m_xAIVehicle.Trailers != null)
        {
            // Each active trailer turns in the ground plane to face its anchor and is placed at
            // the anchor plus its anchorOffset rotated by that heading; its attached transforms
            // then follow at their stored offsets.
            for (int i = 0; i < m_xAIVehicle.Trailers.Length; i++)
            {
                // Skip inactive trailers
                if (!m_xAIVehicle.Trailers[i].gameObject.activeInHierarchy)
                    continue;

                // Calculate trailer heading to point at the anchor position
                Vector3 vTrailerPos = m_xAIVehicle.Trailers[i].transform.position;
                Vector3 vToRearAxle = m_xAIVehicle.Trailers[i].anchorTransform.position - vTrailerPos;
                vToRearAxle.y = 0f;
                Quaternion qTrailerRotation = Quaternion.LookRotation(vToRearAxle.normalized, m_xAIVehicle.transform.up);

                // Place the trailer behind the anchor
                m_xAIVehicle.Trailers[i].rigidbody.MovePosition(
                    m_xAIVehicle.Trailers[i].anchorTransform.position + qTrailerRotation * m_xAIVehicle.Trailers[i].anchorOffset
                );
                m_xAIVehicle.Trailers[i].rigidbody.MoveRotation(qTrailerRotation);

                // Sync attached transforms
                if (m_xAIVehicle.Trailers[i].attachedTransforms != null)
                {
                    for (int j = 0; j < m_xAIVehicle.Trailers[i].attachedTransforms.Length; j++)
                    {
                        // attachedOffsets needs at least as many entries as attachedTransforms.
                        m_xAIVehicle.Trailers[i].attachedTransforms[j].position = m_xAIVehicle.Trailers[i].transform.position
                            - m_xAIVehicle.Trailers[i].transform.rotation * m_xAIVehicle.Trailers[i].attachedOffsets[j];
                        m_xAIVehicle.Trailers[i].attachedTransforms[j].localRotation = m_xAIVehicle.Trailers[i].transform.localRotation;
                    }
                }
            }
        }

        // Looks ahead the vehicle length plus speed * 2 * fKmh2ms clamped to 3–100; at standstill
        // with length 5 that is 8.
        float fEndDistance = m_fVehicleLength + Mathf.Clamp(m_fSpeed * 2.0f * eMath.fKmh2ms, 3.0f, 100.0f);
        m_fTargetSpeedFactor = GetNextSegmentsTurn(fEndDistance);
        // The floor keeps turns from cutting below MinDriveSpeed; m_fTopSpeed must be nonzero
        // here.
        float fMinFactor = m_xAIVehicle.MinDriveSpeed / m_fTopSpeed;
        if (m_fTargetSpeedFactor < fMinFactor)
            m_fTargetSpeedFactor = fMinFactor;
        if (m_fTargetSpeedFactor > 1.0f)
            m_fTargetSpeedFactor = 1.0f;

        // Slows near the end: the margin is speed * 3 * fKmh2ms, up to 100, and if it overshoots
        // the end the plain remaining length is used. With margin 20 and 30 units left, 10
        // remains, so Blend gets 10 within 0..20 and output range 0..1 as the factor scale.
        float fDistanceToGoal = Mathf.Clamp(m_fSpeed * 3.0f * eMath.fKmh2ms, 0.0f, 100.0f);
        float fGoalDistance = m_fPathLength - (m_fPathPos + m_fSegmentPos + fDistanceToGoal);
        if (fGoalDistance < 0.0f)
        	fGoalDistance = m_fPathLength - (m_fPathPos + m_fSegmentPos);
        if (fGoalDistance < fDistanceToGoal)
        {
            m_fTargetSpeedFactor *= eMath.Blend(fGoalDistance, 0.0f, fDistanceToGoal, 0.0f, 1.0f, true);
            if (m_fTargetSpeedFactor < 0.01f) m_fTargetSpeedFactor = 0.01f; // Just don't stop, because the final decision isn't made at this point
        }
    }

    /// <summary>
    /// Returns 1 minus the weighted TurnFactor of the pieces within fDistance ahead. The current
    /// piece counts fully; a piece starting t units past the current offset is weighted 1 - t /
    /// fDistance, so one starting halfway counts half. The result is not clamped; Update does that.
    /// </summary>
    public float GetNextSegmentsTurn(float fDistance)
    {
        float fOffset = m_fSegmentPos + fDistance;
        int iSegment = m_iSegmentIndex;
        float fTurn = 0.0f;
        float fTraceLength = 0.0f;
        while (fOffset > 0.0f && iSegment < m_axPath.Length)
        {
            fTurn += m_axPath[iSegment].TurnFactor() * Mathf.Clamp(1.0f - ((fTraceLength - m_fSegmentPos) / fDistance), 0.0f, 1.0f);

            fTraceLength += m_axPath[iSegment].Length();

            fOffset -= m_axPath[iSegment].Length();
            iSegment++;
        }
        return 1.0f - fTurn;
    }

    /// <summary>
    /// Returns the path point fOffset beyond the current position, walking into later pieces as
    /// needed, and the path end once past the last piece. At exactly a piece's length the point
    /// stays on that piece.
    /// </summary>
    public Vector3 GetSegmentOffset(float fOffset)
    {
        float f = m_fSegmentPos + fOffset;
        int i = m_iSegmentIndex;

        while (i < m_axPath.Length && f > m_axPath[i].Length())
        {
            f -= m_axPath[i].Length();
            i++;
        }

        if (i < m_axPath.Length)
            return eMath.Vec3D(m_axPath[i].Position(f), 0.0f);

        return eMath.Vec3D(m_axPath[m_axPath.Length - 1].Position(m_axPath[m_axPath.Length - 1].Length()), 0.0f);
    }
    /// <summary>
    /// Same walk as GetSegmentOffset, returning the tangent instead of the point.
    /// </summary>
    public Vector3 GetSegmentOffsetTangent(float fOffset)
    {
        float f = m_fSegmentPos + fOffset;
        int i = m_iSegmentIndex;

        while (i < m_axPath.Length && f > m_axPath[i].Length())
        {
            f -= m_axPath[i].Length();
            i++;
        }

        if (i < m_axPath.Length)
            return eMath.Vec3D(m_axPath[i].Tangent(f), 0.0f);
        return eMath.Vec3D(m_axPath[m_axPath.Length - 1].Tangent(m_axPath[m_axPath.Length - 1].Length()), 0.0f);
    }

    /// <summary>
    /// Searches the pieces after the current one, up to but not including the last, for a start
    /// where an axis-aligned box of the cached extents overlaps nothing on the car layer. The first
    /// free piece becomes the new position at offset 0 with m_fPathPos rebuilt from earlier
    /// lengths; if none is free the vehicle jumps to the path end.
    /// </summary>
    void Respawn()
    {
        for (int i = m_iSegmentIndex + 1; i < m_axPath.Length - 1; i++)
        {
            Vector3 vPos = MainGame.PutOnGround(eMath.Vec3D(m_axPath[i].Position(0.0f), 0.0f), true);
            Vector3 vTangent = eMath.Vec3D(m_axPath[i].Tangent(0.0f), 0.0f);
            Vector3 vNTangent = vTangent.normalized;
            Vector3 vSpawnPos = vPos - vNTangent * m_fVehicleLength;
            // Same origin placement as SetupFinalPosition, so the box is tested where the body
            // would stand.
            Vector3 vCheckPos = vSpawnPos - Vector3.up * m_xAIVehicle.AxisRear.transform.localPosition.y + vNTangent * m_fVehicleReadAxisLength;
            // LAYER_CAR is converted to a layer mask for the check.
            if (!Physics.CheckBox(vCheckPos, vehicleBounds.extents, Quaternion.identity, 1 << LAYER_CAR))
            {
                m_fSegmentPos = 0f;
                m_iSegmentIndex = i;
                m_fSegmentLength = m_axPath[i].Length();
                m_fPathPos = 0f;
                for (int j = 0; j < i; j++)
                    m_fPathPos += m_axPath[j].Length();
                idleTimeS = 0.0f;
                SetupFinalPosition();
                return;
            }
        }
        SimulateDrive();
    }

    /// <summary>
    /// Restores the fields written by GetSaveData, rebuilding each piece through
    /// TNavigationPiece.CreateNavigationPiece. The follow target comes back later through LinkData;
    /// m_xAIVehicle, m_xHelper, the idle timer and the cached bounds are not in the data.
    /// </summary>
    public void LoadData(GameAIVehicleData gameAIVehicleData)
    {
        m_axPath = null;
        if (gameAIVehicleData.pathPieces != null)
        {
            m_axPath = new TNavigationPiece[gameAIVehicleData.pathPieces.Count];
            for (int i = 0; i < gameAIVehicleData.pathPieces.Count; i++)
            {
                m_axPath[i] = TNavigationPiece.CreateNavigationPiece(gameAIVehicleData.pathPieces[i]);
            }
        }
        m_fPathLength = gameAIVehicleData.pathLength;
        m_fPathPos = gameAIVehicleData.pathPos;
        m_bReverse = gameAIVehicleData.reverse;
        m_bValid = gameAIVehicleData.valid;
        m_bDriving = gameAIVehicleData.driving;
        m_bDone = gameAIVehicleData.done;
        m_fVehicleLength = gameAIVehicleData.vehicleLength;
        m_fVehicleReadAxisLength = gameAIVehicleData.vehicleReadAxisLength;
        m_fSteering = gameAIVehicleData.steering;
        m_bStop = gameAIVehicleData.stop;
        m_fTopSpeed = gameAIVehicleData.topSpeed;
        m_fSpeed = gameAIVehicleData.speed;
        m_fTargetSpeedFactor = gameAIVehicleData.targetSpeedFactor;
        m_vPosition = new Vector3(gameAIVehicleData.positionX, gameAIVehicleData.positionY, gameAIVehicleData.positionZ);
        m_iSegmentIndex = gameAIVehicleData.segmentIndex;
        m_fSegmentLength = gameAIVehicleData.segmentLength;
        m_fSegmentPos = gameAIVehicleData.segmentPos;
        m_bObstacle = gameAIVehicleData.obstacle;
        m_bBlocked = gameAIVehicleData.blocked;
        m_bFollowAI = gameAIVehicleData.followAI;
        m_bCustomNavigate = gameAIVehicleData.customNavigate;
    }

    /// <summary>
    /// Runs after loading, once the game state can resolve ids, to turn the saved follow id back
    /// into a transform; an unresolved id leaves m_xFollow as it was.
    /// </summary>
    public void LinkData(TGameState gameState, GameAIVehicleData gameAIVehicleData)
    {
        Vehicle followVehicle = gameState.GetItemForGuid<Vehicle>(gameAIVehicleData.followVehicleGuid, null);
        if (followVehicle != null)
            m_xFollow = followVehicle.transform;
    }

    /// <summary>
    /// Builds the record read back by LoadData and LinkData; the follow target is stored by its
    /// link id only when it carries a Vehicle, and version is written as 0.
    /// </summary>
    public GameAIVehicleData GetSaveData()
    {
        GameAIVehicleData gameAIVehicleData = new GameAIVehicleData();
        gameAIVehicleData.version = 0;
        if (m_axPath != null)
        {
            gameAIVehicleData.pathPieces = new NavigationObjectList();
            for (int i = 0; i < m_axPath.Length; i++)
            {
                gameAIVehicleData.pathPieces.Add(m_axPath[i].GetSaveData());
            }
        }
        gameAIVehicleData.pathLength = m_fPathLength;
        gameAIVehicleData.pathPos = m_fPathPos;
        gameAIVehicleData.reverse = m_bReverse;
        gameAIVehicleData.valid = m_bValid;
        gameAIVehicleData.driving = m_bDriving;
        gameAIVehicleData.done = m_bDone;
        gameAIVehicleData.vehicleLength = m_fVehicleLength;
        gameAIVehicleData.vehicleReadAxisLength = m_fVehicleReadAxisLength;
        gameAIVehicleData.steering = m_fSteering;
        gameAIVehicleData.stop = m_bStop;
        gameAIVehicleData.topSpeed = m_fTopSpeed;
        gameAIVehicleData.speed = m_fSpeed;
        gameAIVehicleData.targetSpeedFactor = m_fTargetSpeedFactor;
        gameAIVehicleData.positionX = m_vPosition.x;
        gameAIVehicleData.positionY = m_vPosition.y;
        gameAIVehicleData.positionZ = m_vPosition.z;
        gameAIVehicleData.segmentIndex = m_iSegmentIndex;
        gameAIVehicleData.segmentLength = m_fSegmentLength;
        gameAIVehicleData.segmentPos = m_fSegmentPos;
        gameAIVehicleData.obstacle = m_bObstacle;
        gameAIVehicleData.blocked = m_bBlocked;
        if (m_xFollow != null)
        {
            Vehicle followVehicle = m_xFollow.GetComponent<Vehicle>();
            if (followVehicle != null)
                gameAIVehicleData.followVehicleGuid = followVehicle.m_xLinkId.m_sId;
        }
        gameAIVehicleData.followAI = m_bFollowAI;
        gameAIVehicleData.customNavigate = m_bCustomNavigate;
        return gameAIVehicleData;
    }
}
