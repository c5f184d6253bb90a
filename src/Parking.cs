/*
 * Groups the ParkingSpace components under this object, giving each one a back-reference to this
 * parking, and registers with the save manager so its link id and Enable flag are written to and
 * restored from ParkingData.
 */
using UnityEngine;

/// <summary>
/// Parking.
/// </summary>
public class Parking : MonoBehaviourLink
{
    public EParkingUsage Usage;
    [HideInInspector]
    public ParkingSpace[] m_axParkingSpace;
    public bool Enable = true;

    // Start is called before the first frame update
    void Start()
    {
        m_axParkingSpace = GetComponentsInChildren<ParkingSpace>();
        foreach (ParkingSpace xParkingSpace in m_axParkingSpace)
            xParkingSpace.m_xParking = this;

        TSaveLoadManager.Register(this);
    }

    public void LoadData(ParkingData parkingData)
    {
        m_xLinkId.m_sId = parkingData.guid;
        Enable = parkingData.enable;
    }

    public ParkingData GetSaveData()
    {
        ParkingData data;
        data = new ParkingData();
        data.version = 0;
        data.guid = m_xLinkId.m_sId;
        data.enable = Enable;
        return data;
    }
}
