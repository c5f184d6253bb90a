/*
 * Runs a baggage loader's part of a flight task as a queue of steps. When the task enters
 * PerformingTask, OnAfterSetStatus caches the vehicle's input-bound switches and builds the queue
 * according to the flight direction. Each OnWorkCallback then runs the head step through
 * PerformTask and pops it once it reports done, arming a timer for the next step if that step is
 * timed. Lift steps wait for the lift switch to reach a height, and load and unload steps wait out
 * the timer and then move cargo. The queue, the timer and the vehicle link are saved and restored
 * through the callback data.
 */
using System.Collections.Generic;
using UnityEngine;

public class TaskWorkBaggageLoader : TaskWorkCallback
{
	/// <summary>
	/// Set by the lift steps while the lift is still away from its target height, and reported
	/// through isActiveOperate.
	/// </summary>
	[HideInInspector] public bool m_bNeedControl;
	/// <summary>
	/// Seconds left on the current timed step, counted down by PerformTask; m_fDuration holds the
	/// full length it started from and is zero for untimed steps.
	/// </summary>
	[HideInInspector] public float m_fTime;
	[HideInInspector] public float m_fDuration;
	private Vehicle m_xVehicle;
	/// <summary>
	/// Pending steps, head first. An empty queue means inactive, and the next callback completes
	/// the task.
	/// </summary>
	[HideInInspector] public List<TLoaderTask> m_axTask = new List<TLoaderTask>();
	/// <summary>
	/// Switches of m_xVehicle whose ActionInput is not None, in the vehicle's order. PerformTask
	/// reads entry 0 as the base of the top height and entry 1 as the lift, so at least two are
	/// needed.
	/// </summary>
	[HideInInspector] private List<VehicleSwitch> m_axVehicleSwitch = new List<VehicleSwitch>();

	override public bool isActive()
	{
		return m_axTask.Count > 0;
	}

	override public bool isActiveOperate()
	{
		return m_bNeedControl;
	}

	override public float GetWorkProgress()
	{
		if (m_fDuration == 0)
		{
			return -1;
		}
		else
		{
			// Percent done: a duration of 0.8 with 0.2 left gives 100 - 0.2*100/0.8 = 75. A zero
			// duration yields -1 instead of dividing by zero.
			return 100f - m_fTime * 100f / m_fDuration;
		}
	}
	
	override public string GetWorkName()
	{
		if (m_axTask.Count == 0)
		{
			return string.Empty;
		}
		return LocalizationManager.L(m_axTask[0].m_eTask);
	}

	override public void OnAfterSetStatus(TTask xTask, ETaskStatus eNewStatus, ETaskStatus eOldStatus)
	{
		if (eNewStatus == ETaskStatus.PerformingTask)
		{
			m_xVehicle = xTask.m_xFlightTask.m_xVehicle;
			VehicleSwitch[] axSwitch = m_xVehicle.m_axVehicleSwitch;
			m_axVehicleSwitch.Clear();
			foreach (VehicleSwitch xSwitch in axSwitch)
			{
				if (xSwitch.ActionInput != ESwitchActionInput.None)
				{
					m_axVehicleSwitch.Add(xSwitch);
				}
			}
			// Departure moves baggage from the plane to the tractor, and other directions do the
			// reverse. Each direction builds a lock step, two four-step cycles and an unlock step,
			// ten steps in all; the two numbers per step are the base and spread that
			// OnWorkCallback turns into a timer.
			if (xTask.m_xFlightTask.m_xFlight.m_eDirection == EFlightDirection.Departure)
			{
				m_axTask.Clear();
				m_axTask.Add(new TLoaderTask(ELoaderTask.LockControl,0,0));
				for (int i = 0; i < 2; i++)
				{
					m_axTask.Add(new TLoaderTask(ELoaderTask.MoveLiftUp,0,0));
					m_axTask.Add(new TLoaderTask(ELoaderTask.LoadLiftFromPlane,20,10));
					m_axTask.Add(new TLoaderTask(ELoaderTask.MoveLiftDown,0,0));
					m_axTask.Add(new TLoaderTask(ELoaderTask.UnloadLiftToTractor,15,20));
				}
				m_axTask.Add(new TLoaderTask(ELoaderTask.UnlockControl,0,0));
			}
			else
			{
				m_axTask.Clear();
				m_axTask.Add(new TLoaderTask(ELoaderTask.LockControl,0,0));
				for (int i = 0; i < 2; i++)
				{
					m_axTask.Add(new TLoaderTask(ELoaderTask.MoveLiftDown,0,0));
					m_axTask.Add(new TLoaderTask(ELoaderTask.LoadLiftFromTractor,15,20));
					m_axTask.Add(new TLoaderTask(ELoaderTask.MoveLiftUp,0,0));
					m_axTask.Add(new TLoaderTask(ELoaderTask.UnloadLiftToPlane,30,35));
				}
				m_axTask.Add(new TLoaderTask(ELoaderTask.UnlockControl,0,0));
			}
		}
	}

	private bool PerformTask(TTask xTask, TLoaderTask xLoaderTask)
	{
		TVehicle xVehicle = xTask.m_xFlightTask.m_xVehicle.m_xGameVehicle;
		// The top height is switch 0's value plus 1.2, and both values are read fresh on every
		// call.
		float fMaxUp = m_axVehicleSwitch[0].GetValue() + 1.2f;
		float fUp = m_axVehicleSwitch[1].GetValue();
		// The timer stops once it is at or below zero, so bTime stays true for untimed steps.
		if (m_fTime > 0)
		{
			m_fTime -= MainGame.me.Game.GetDeltaTime;
		}
		bool bTime = m_fTime <= 0;
		switch (xLoaderTask.m_eTask)
		{
			case ELoaderTask.LockControl:
				// Switch 0 stays disabled from the first step to the last.
				xVehicle.m_abSwitchEnable[0] = false;
				return true;
			case ELoaderTask.UnlockControl:
				xVehicle.m_abSwitchEnable[0] = true;
				return true;
			case ELoaderTask.MoveLiftDown:
				// The step is done once the lift is at or below 0.25; AI vehicles are steered
				// toward that height, and other vehicles wait for the switch to be moved.
				float fMinUp = 0.25f;
				m_bNeedControl = fUp > fMinUp;
				if (xVehicle.m_xVehicle.m_bAI)
				{
					m_axVehicleSwitch[1].AIControl(m_bNeedControl,fMinUp);
				}
				return !m_bNeedControl;
			case ELoaderTask.MoveLiftUp:
				// The step is done once the lift is within 0.05 of the top height, from either
				// side.
				m_bNeedControl = Mathf.Abs(fUp - fMaxUp) > 0.05f;
				if (xVehicle.m_xVehicle.m_bAI)
				{
					m_axVehicleSwitch[1].AIControl(m_bNeedControl,fMaxUp);
				}
				return !m_bNeedControl;
			case ELoaderTask.UnloadLiftToPlane:
				// The lift switch stays disabled until the timer runs out, and is then re-enabled
				// as the main cargo is hidden.
				xVehicle.m_abSwitchEnable[1] = false;
				if (bTime)
				{
					xVehicle.m_abSwitchEnable[1] = true;
					xVehicle.m_xVehicle.CargoHideAll(ETaskCargoType.Main);
				}
				return bTime;
			case ELoaderTask.UnloadLiftToTractor:
				xVehicle.m_abSwitchEnable[1] = false;
				if (bTime)
				{
					xVehicle.m_abSwitchEnable[1] = true;
					xVehicle.m_xVehicle.CargoHideAll(ETaskCargoType.Main);
					// The tractor is the vehicle of the same flight's task for the area this area
					// depends on; if none is found, only the loader's cargo changes.
					TFlightTask xTractorFlightTask = xTask.m_xFlightTask.m_xFlight.FindAreaTask(xTask.m_xFlightTask.m_xArea.WorkDependendArea);
					if (xTractorFlightTask != null)
					{
						xTractorFlightTask.m_xVehicle.CargoShowNext(ETaskCargoType.SubCargo);
					}
				}
				return bTime;
			case ELoaderTask.LoadLiftFromPlane:
				xVehicle.m_abSwitchEnable[1] = false;
				if (bTime)
				{
					xVehicle.m_abSwitchEnable[1] = true;
					xVehicle.m_xVehicle.CargoShowAll(ETaskCargoType.Main);
				}
				return bTime;
			case ELoaderTask.LoadLiftFromTractor:
				xVehicle.m_abSwitchEnable[1] = false;
				if (bTime)
				{
					xVehicle.m_abSwitchEnable[1] = true;
					xVehicle.m_xVehicle.CargoShowAll(ETaskCargoType.Main);		
					TFlightTask xTractorFlightTask = xTask.m_xFlightTask.m_xFlight.FindAreaTask(xTask.m_xFlightTask.m_xArea.WorkDependendArea);
					if (xTractorFlightTask != null)
					{
						xTractorFlightTask.m_xVehicle.CargoHideOne(ETaskCargoType.SubCargo);
					}
				}
				return bTime;
		}
		// Unlisted step kinds count as done at once.
		return true;		
	}
	
	override public void OnWorkCallback(TTask xTask)
	{
		// Completion is reported one callback after the last step pops, not in the same call.
		if (m_axTask.Count == 0)
		{
			xTask.SetStatus(ETaskStatus.Completed);
			return;
		}
		else
		{
			if (PerformTask(xTask,m_axTask[0]))
			{
				eMisc.PopFirst(m_axTask);
				if (m_axTask.Count > 0)
				{
					TLoaderTask xLoaderTask = m_axTask[0];
					// The next step's timer is drawn from base to base plus spread and divided by
					// 30, so LoadLiftFromPlane (20, 10) gives 0.67 to 1.0.
					if (xLoaderTask.m_fDuration > 0)
					{
						m_fDuration = Random.Range(xLoaderTask.m_fDuration,xLoaderTask.m_fDuration + xLoaderTask.m_fRandom) / 30;
						m_fTime = m_fDuration;

						// Opens the gate form only when the Driving admin group is selected and
						// this loader is the active vehicle.
						if (FormManager.me.formAdministration.SelectedGroup == EAdminGroup.Driving && Vehicle.m_xActiveVehicle == m_xVehicle)
						{
							xTask.ActivateGateForm();
						}						
					}
					else
					{
						// Untimed steps reset both values, so GetWorkProgress returns -1.
						m_fTime = m_fDuration = 0;
					}
				}
			}
		}
	}
	 
	
	override public void LoadData(TaskWorkCallbackData taskWorkCallbackData)
	{
		base.LoadData(taskWorkCallbackData);
		// Data of another type leaves only the base id loaded.
		if (taskWorkCallbackData.data == null || !(taskWorkCallbackData.data is TaskWorkBaggageLoaderData))
		{
			return;
		}
		TaskWorkBaggageLoaderData taskWorkBaggageLoaderData = (TaskWorkBaggageLoaderData)taskWorkCallbackData.data;
		// The loader payload's guid overwrites the one the base call just set.
		m_xLinkId.m_sId = taskWorkBaggageLoaderData.guid;
		m_bNeedControl = taskWorkBaggageLoaderData.needControl;
		m_fTime = taskWorkBaggageLoaderData.time;
		m_fDuration = taskWorkBaggageLoaderData.duration;
		m_axTask.Clear();
		if (taskWorkBaggageLoaderData.tasks != null)
		{
			foreach (LoaderTaskData loaderTaskData in taskWorkBaggageLoaderData.tasks)
			{
				// Each step is created with MoveControlUp passed as GetEnum's fallback and zero
				// timing, and then its own LoadData applies the saved values.
				TLoaderTask xTask = new TLoaderTask(TSaveLoadManager.GetEnum<ELoaderTask>(loaderTaskData.task,ELoaderTask.MoveControlUp),0,0);
				xTask.LoadData(loaderTaskData);
				m_axTask.Add(xTask);
			}
		}
	}
	
	override public void LinkData(TGameState gameState, TaskWorkCallbackData taskWorkCallbackData)
	{
		base.LinkData(gameState, taskWorkCallbackData);
		if (taskWorkCallbackData.data == null || !(taskWorkCallbackData.data is TaskWorkBaggageLoaderData))
		{
			return;
		}
		TaskWorkBaggageLoaderData taskWorkBaggageLoaderData = (TaskWorkBaggageLoaderData)taskWorkCallbackData.data;
		// The vehicle is resolved by guid here and not in LoadData, and the switch list is rebuilt
		// with the same filter as OnAfterSetStatus. If no vehicle is found, the list keeps its
		// previous content.
		m_xVehicle = gameState.GetItemForGuid<Vehicle>(taskWorkBaggageLoaderData.vehicleGuid, null);
		if (m_xVehicle != null)
		{
			VehicleSwitch[] axSwitch = m_xVehicle.m_axVehicleSwitch;
			m_axVehicleSwitch.Clear();
			foreach (VehicleSwitch xSwitch in axSwitch)
			{
				if (xSwitch.ActionInput != ESwitchActionInput.None)
				{
					m_axVehicleSwitch.Add(xSwitch);
				}
			}
		}
	}
	
	override public TaskWorkCallbackData GetSaveData()
	{
		TaskWorkCallbackData xBase = base.GetSaveData();
		// Loader state goes into the base record's data field, which LoadData and LinkData check
		// for this type.
		TaskWorkBaggageLoaderData xData = new TaskWorkBaggageLoaderData();
		xData.version = 0;		
		xData.guid = m_xLinkId.m_sId;
		xData.needControl = m_bNeedControl;
		xData.time = m_fTime;
		xData.duration = m_fDuration;
		xData.tasks = new List<LoaderTaskData>();
		foreach (TLoaderTask xTask in m_axTask)
		{
			xData.tasks.Add(xTask.GetSaveData());
		}
		// vehicleGuid stays unset when no vehicle has been bound.
		if (m_xVehicle != null)
		{
			xData.vehicleGuid = m_xVehicle.m_xLinkId.m_sId;
		}
		xBase.data = xData;
		return xBase;
	}

}
