/*
 * Unity component that finds its WheelCollider on Awake and, each frame, copies the collider's
 * world pose onto its first child transform. Clearing m_bUpdate makes the next Update disable both
 * this component and the collider, stopping further pose updates.
 */
using UnityEngine;

public class Wheel : MonoBehaviour
{
  public float SteeringFactor = 0;
  public float DriveFactor = 0;
  public float BrakeFactor = 1;
  public float HandBrakefactor = 1;
  public float TireWidth = 0.2f;
  public Wheel AntiRollPair = null;
  public float AntiRoll = 5000f;
  public float m_fRotation = 0;
  public bool Visualize = true;

  [HideInInspector]
  public WheelCollider m_xWheelCollider = null;
  [HideInInspector]
  public TSkidmarkWheel m_xSkidmark = new TSkidmarkWheel();

  public bool m_bUpdate = true;

  void Awake()
  {
    m_xWheelCollider = GetComponent<WheelCollider>();
  }

	void Start ()
  {
    if(m_xWheelCollider == null)
    {
      Debug.LogError("WheelCollider not assigned", gameObject);
    }

    // Random start angle from 0 to 359, since the int overload of Random.Range excludes its upper
    // bound.
    m_fRotation = Random.Range(0, 360);
    UpdatePosition();
	}

  public void UpdatePosition()
  {
    if(m_xWheelCollider == null)
      return;

    // Without a child there is no transform to move, so the pose is not read.
    if(transform.childCount == 0)
      return;

    Quaternion rotation;
    Vector3 position;
    m_xWheelCollider.GetWorldPose(out position, out rotation);

    Transform wheelTransform = transform.GetChild(0);
    wheelTransform.position = position;
    wheelTransform.rotation = rotation;
  }

	void Update ()
  {
    if(!m_bUpdate)
    {
      enabled = false;
      m_xWheelCollider.enabled = false;

      return;
    }

    UpdatePosition();
  }
}
