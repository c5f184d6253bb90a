/*
 * Base for task work hooks: every member is virtual with a do-nothing or inactive default, and
 * only the link id is saved and loaded.
 */
using UnityEngine;

public class TaskWorkCallback : MonoBehaviourLink
{
	/// <summary>
	/// Returning true lets the status change go ahead.
	/// </summary>
	virtual public bool OnBeforeSetStatus(TTask xTask, ETaskStatus eNewStatus, ETaskStatus eOldStatus)
	{
		return true;
	}

	virtual public void OnAfterSetStatus(TTask xTask, ETaskStatus eNewStatus, ETaskStatus eOldStatus)
	{

	}

	virtual public void OnWorkCallback(TTask xTask)
	{
		
	}

	virtual public bool isActive()
	{
		return false;
	}

	virtual public bool isActiveDrive()
	{
		return false;
	}

	virtual public bool isActiveOperate()
	{
		return false;
	}

	/// <summary>
	/// -1 means there is no progress to show.
	/// </summary>
	virtual public float GetWorkProgress()
	{
		return -1f;
	}
	
	virtual public string GetWorkName()
	{
		return string.Empty;
	}

	virtual public void LoadData(TaskWorkCallbackData taskWorkCallbackData)
	{
		m_xLinkId.m_sId = taskWorkCallbackData.guid;
	}
	
	virtual public void LinkData(TGameState gameState, TaskWorkCallbackData taskWorkCallbackData)
	{

	}

	/// <summary>
	/// Subclasses extend this record by setting its data field.
	/// </summary>
	virtual public TaskWorkCallbackData GetSaveData()
	{
		return new TaskWorkCallbackData()
		{
			version = 0,
			guid = m_xLinkId.m_sId
		};
	}
}
