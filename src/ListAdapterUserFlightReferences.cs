/*
 * Holds direct references to a flight row's images, texts and accept button for the flight list
 * adapter.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class ListAdapterUserFlightReferences : MonoBehaviour
{
    public Image imageLogo;
    public Image imageBackground;
    public TextMeshProUGUI textTime;
    public TextMeshProUGUI textWorkInfo;
    public TextMeshProUGUI textFlightInfo;

    public Button buttonAccept;
}
