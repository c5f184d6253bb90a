/*
 * Holds Inspector-assigned references to a flight row's logo, background and text fields, which
 * TListAdapterFlight.SetupItem fills in.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ListAdapterFlightReferences : MonoBehaviour {
    public Image imageLogo;
    public Image imageBackground;
    public TextMeshProUGUI textFlightInfo;
    public TextMeshProUGUI textTime;
    public TextMeshProUGUI textStatus;
    public TextMeshProUGUI textGate;
    public TextMeshProUGUI textPlaneName;
    public TextMeshProUGUI textInfo;
    public TextMeshProUGUI textTasks;
}
