/*
 * Orbits a child camera around this object and zooms it in and out, driven by look input, the
 * scroll wheel and a cycling distance preset. The object's own transform is the pivot: its local
 * Euler angles hold the orbit pitch and yaw. The CameraSpot child sits on the pivot's local -Z
 * axis at the current distance and looks at FocusTarget, or at the pivot when FocusTarget is null.
 * Each active frame, Update turns input into orientation and distance changes, clamps them, and
 * hands off to UpdatePosition. Activate registers the camera with MainGame and switches input to
 * "Building".
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class OrbitCamera : MonoBehaviour
{
    const float SENSITIVITY_MAX = 2f;
    const float SENSITIVITY_MIN = 0.5f;

    public float DistanceMin = 10;
    public float DistanceNormal = 50;
    public float DistanceMax = 100;
    /// <summary>
    /// Pitch limits in degrees, applied to m_vOrientation.x by the clamp in Update.
    /// </summary>
    public float AngleXMin = 40;
    public float AngleXMax = 90;
    /// <summary>
    /// When true, UpdatePosition does not use yaw directly: it passes pitch and yaw through
    /// eMath.Blend over the 60–85 pitch range.
    /// </summary>
    public bool FixedTopAngle = true;
    public Vector3 Orientation;

    public Transform FocusTarget;
    
    [HideInInspector]
    public float m_fDistance;
    [HideInInspector]
    public Vector3 m_vOrientation;
    [HideInInspector]
    public CameraSpot m_xCamera;

    /// <summary>
    /// Starts true, so the first full Update applies the preset distance for cameraMode and
    /// replaces the DistanceNormal set in Start.
    /// </summary>
    private bool                cameraModeDirty = true;
    private ECameraMode         cameraMode;

    /// <summary>
    /// A null xFocus makes the camera look at the pivot. Update can return early (no camera,
    /// inactive camera, pointer over UI), so UpdatePosition is called explicitly afterwards.
    /// </summary>
    public void Activate(Transform xFocus = null)
    {
        FocusTarget = xFocus;
        gameObject.SetActive(true);
        if (m_xCamera != null)
        {
            MainGame.me.ActivateCamera(m_xCamera, cameraMode);
            m_xCamera.enabled = true;
        }
        Update();

        UpdatePosition();
        TInput.SetInput("Building");
    }

    public void SetFocus(Transform xTransform)
    {
        FocusTarget = xTransform;
        UpdatePosition();
    }

    void Start()
    {
        // Until this lookup succeeds, both Update and UpdatePosition do nothing.
        m_xCamera = GetComponentInChildren<CameraSpot>();
        m_vOrientation = Orientation;
        m_fDistance = DistanceNormal;
        UpdatePosition();
    }

    void Update()
    {
        if (m_xCamera == null)
        {
            return;
        }

        // Input is only read while this rig's camera is the active one.
        if (!m_xCamera.activeAssociatedCamera())
        {
            return;
        }

        // Scales input to a 30 fps baseline: at 60 fps deltaTime is about 0.0167, giving a factor
        // of about 0.5.
        float timeDeltaFactor = Time.deltaTime * 30.0f;
        float fX = TInput.GetAxisMouseCondition("LookVertical") * timeDeltaFactor;
        float fY = TInput.GetAxisMouseCondition("LookHorizontal") * timeDeltaFactor;

        if (Rewired.ReInput.controllers.GetLastActiveControllerType() != Rewired.ControllerType.Mouse)
        {
            // Maps the sensitivity option linearly: an option of 0 gives 0.5, and 1 gives 2.0.
            float sensitivity = (MainOptionsManager.me.m_xOptions.m_xControls.Sensitivity * 1.5f) + .5f;
            fY *= sensitivity;
            fX *= sensitivity;

            if (MainOptionsManager.me.m_xOptions.m_xControls.InvertY == true)
            {
                fX *= -1.0f;
            }
        }
        else
        {
            // With a mouse, a pointer over UI ends the frame early, skipping rotation, mode
            // change, scroll zoom and UpdatePosition.
            if (EventSystem.current == null) return;
            if (EventSystem.current.IsPointerOverGameObject()) return;
        }

        m_vOrientation.y += fY;
        // Horizontal look drives yaw (y), and vertical look drives pitch (x) with a subtracted
        // sign.
        m_vOrientation.x -= fX;

        if (TInput.GetInputDown("VehicleCameraChange"))
        {
            int iMode = (int)cameraMode + 1;
            // Skip NormalMiddle.. Currently unused.
            if (iMode == 3)
            {
                iMode++;
            }
            // Wraps to 0 past the last enum value, which relies on ECameraMode values running from
            // 0 without gaps.
            if (iMode >= System.Enum.GetValues(typeof(ECameraMode)).Length)
            {
                iMode = 0;
            }
            cameraMode = (ECameraMode)iMode;
            cameraModeDirty = true;
        }

        if (cameraModeDirty)
        {
            cameraModeDirty = false;
            switch (cameraMode)
            {
                case ECameraMode.Normal:
                    m_fDistance = DistanceMin;
                    break;
                case ECameraMode.NormalMiddle:
                    // The midpoint between the limits: with 10 and 100 this gives 55.
                    m_fDistance = (0.5f * (DistanceMax - DistanceMin)) + DistanceMin;
                    break;
                case ECameraMode.NormalFar:
                    m_fDistance = DistanceMax;
                    break;
            }
            
        }

        float scaleMouseScroll = Input.GetAxis("Mouse ScrollWheel");
        // A positive scroll reduces the distance (zooms in). The step size comes from eMath.Blend
        // applied to the current distance with the 10 and 40 values.
        m_fDistance -= scaleMouseScroll * eMath.Blend(m_fDistance, DistanceMin, DistanceMax, 10.0f, 40.0f, true);
        m_fDistance = Mathf.Clamp(m_fDistance, DistanceMin, DistanceMax);
        m_vOrientation.y = eMath.ClampAngle(m_vOrientation.y);
        m_vOrientation.x = Mathf.Clamp(m_vOrientation.x, AngleXMin, AngleXMax);

        UpdatePosition();
    }

    public void UpdatePosition()
    {
        if (m_xCamera == null)
        {
            return;
        }
        transform.localEulerAngles = new Vector3(m_vOrientation.x, 
            FixedTopAngle ? eMath.Blend(m_vOrientation.x, 60.0f, 85.0f, m_vOrientation.y, 0.0f, true) : m_vOrientation.y, 0);
        // Pushes the camera back along the pivot's local -Z axis, so the pivot rotation swings it
        // around the pivot.
        m_xCamera.transform.localPosition = new Vector3(0.0f, 0.0f, -m_fDistance);

        if (FocusTarget != null)
        {
            m_xCamera.transform.LookAt(FocusTarget.position);
        }
        else
        {
           m_xCamera.transform.LookAt(transform.position);
        }
    }
}
