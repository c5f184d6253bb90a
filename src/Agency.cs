/*
 * Holds an agency's logo, flight letters and pay settings. On Start it splits Destinations into
 * one entry per line, keeping empty lines, and registers for saving.
 */
using UnityEngine;

public class Agency : MonoBehaviourLink 
{
    public Sprite Logo;
    public string FlightLetters = string.Empty;
    public bool Cargo;
    public float PayModifier = 1.0f;
    public bool Personnel           = true;
    [HideInInspector]
    public string[] m_asDestination;
    [TextArea(0, 10)]
    public string Destinations      = string.Empty;
    
    void Start()
    {
        m_asDestination = Destinations.Split('\n');
        TSaveLoadManager.Register(this);
    }
}
