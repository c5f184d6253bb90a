/*
 * Represents a cargo model that Attach hangs under a vehicle's TaskModel child and the static
 * Detach strips off again, and saves or restores its link ids, active flag and local pose. Attach
 * and Detach both do nothing when the vehicle has no TaskModel descendant.
 */
using UnityEngine;

public class TaskCargo : MonoBehaviourLink
{
	/// <summary>
	/// Determines under what conditions the semi trailer tank is added to (or removed from) the semi trailer
	/// </summary>
	public ETaskCargoType CargoType;
    [HideInInspector]
    public string m_sSourceGuid;

    /// <summary>
    /// Link the TaskCargo object with the TaskModel of the Vehicle.
    /// </summary>
    /// <param name="xVehicle">The vehicle related to this task</param>
    public void Attach(Vehicle xVehicle)
    {
        Transform xParent = xVehicle.transform.FindDeepChild("TaskModel");

        if (xParent == null)
        {
            return;
        }

        transform.SetParent(xParent);
    }

    public static void Detach(Vehicle xVehicle)
    {
        Transform xParent = xVehicle.transform.FindDeepChild("TaskModel");
        
        if (xParent == null)
        {
            return;
        }

        // The loop always takes child 0 because unparenting removes it from the list, so it ends
        // once every cargo under TaskModel has been deactivated and detached.
        while (xParent.childCount > 0)
        {
            Transform xCargo = xParent.GetChild(0);
            xCargo.gameObject.SetActive(false);
            xCargo.SetParent(null);
        }
    }

    public void LoadData(TaskCargoData taskCargoData)
    {
        m_sSourceGuid = taskCargoData.sourceGuid;
        // The guid goes into the link id inherited from the base class, which GetSaveData writes
        // back.
        m_xLinkId.m_sId = taskCargoData.guid;

        gameObject.SetActive(taskCargoData.active);

        // Position and rotation are local, so they are applied relative to whatever parent the
        // object has at load time.
        transform.localPosition = new Vector3(taskCargoData.posX, taskCargoData.posY, taskCargoData.posZ);
        transform.localRotation = new Quaternion(taskCargoData.qtX, taskCargoData.qtY, taskCargoData.qtZ, taskCargoData.qtW);
    }

    public TaskCargoData GetSaveData()
    {
        TaskCargoData taskCargoData;

        taskCargoData = new TaskCargoData();
        taskCargoData.sourceGuid = m_sSourceGuid;
        taskCargoData.guid = m_xLinkId.m_sId;

        taskCargoData.active = gameObject.activeSelf;

        Vector3 pos = transform.localPosition;
        taskCargoData.posX = pos.x;
        taskCargoData.posY = pos.y;
        taskCargoData.posZ = pos.z;

        Quaternion qt = transform.localRotation;
        taskCargoData.qtX = qt.x;
        taskCargoData.qtY = qt.y;
        taskCargoData.qtZ = qt.z;
        taskCargoData.qtW = qt.w;

        return taskCargoData;
    }
}
