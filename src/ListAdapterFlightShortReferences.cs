/*
 * Holds the inspector-assigned image and text references of one short flight row, so the adapter
 * fills them without searching.
 */
using UnityEngine;
using UnityEngine.UI;

public class ListAdapterFlightShortReferences : MonoBehaviour
{
	public Image ImageTitle;
	public Image ImageFlight;
	public TMPro.TextMeshProUGUI TextFlightName;
	public TMPro.TextMeshProUGUI TextCity;
	public TMPro.TextMeshProUGUI TextTime;
	public TMPro.TextMeshProUGUI TextGate;
	public TMPro.TextMeshProUGUI TextStatus;

  /// <summary>
  /// Four badge slots are expected; the adapter indexes 0 to 3.
  /// </summary>
  public Image[] ImageTaskInfo;
}
