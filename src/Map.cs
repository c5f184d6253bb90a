using UnityEngine;

/// <summary>
/// The minimap panel. MapHolder carries the map image and the three marker layers that MapItem
/// fills; while a driver is set the holder scrolls so the driver stays at the panel's centre.
/// </summary>
public class Map : MonoBehaviour
{
	/// <summary>
	/// The map image; its pivot is its top-left corner, where image positions start.
	/// </summary>
	public RectTransform MapHolder;

	public Transform m_xItemsBottom;
	public Transform m_xItemsNormal;
	public Transform m_xItemsTop;

	/// <summary>
	/// Two points known both in the world and on the image; they must differ in X and in Z.
	/// </summary>
	public MapCalibration Calibration1;
	public MapCalibration Calibration2;

	/// <summary>
	/// Scale of object-sized markers per world unit of object size.
	/// </summary>
	public float UnitScale = 1.0f;

	[HideInInspector]
	public Transform Driver;

	public void Show()
	{
		gameObject.SetActive(true);
	}

	public void Hide()
	{
		gameObject.SetActive(false);
	}

	/// <summary>
	/// World X maps linearly to image X and world Z to image Y, as in MapItem.
	/// </summary>
	public Vector2 WorldToImage(Vector3 vPos)
	{
		Vector3 v1 = Calibration1.transform.position;
		Vector3 v2 = Calibration2.transform.position;
		Vector2 i1 = Calibration1.ImagePosition;
		Vector2 i2 = Calibration2.ImagePosition;
		return new Vector2(i1.x + (i2.x - i1.x) * (vPos.x - v1.x) / (v2.x - v1.x),
			i1.y + (i2.y - i1.y) * (vPos.z - v1.z) / (v2.z - v1.z));
	}

	void LateUpdate()
	{
		if (Driver == null) { return; }
		Vector2 vImage = WorldToImage(Driver.position);
		// Markers sit at (x, -y) inside the holder, so moving the holder the opposite way puts the
		// driver's marker on the panel's pivot.
		MapHolder.anchoredPosition = new Vector2(-vImage.x, vImage.y);
	}
}
