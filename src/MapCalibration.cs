using UnityEngine;

/// <summary>
/// A calibration point of the minimap: the world position of this object shows at ImagePosition
/// (pixels from the map image's top-left corner).
/// </summary>
public class MapCalibration : MonoBehaviour
{
	public Vector2 ImagePosition;
}
