/*
 * Tracks two ActionAreas for a task: the source area it was configured with, and the concrete area
 * that actually holds the flight. Allocate picks a free area from the source's task-area group, in
 * order, at random or by distance to the airstrip. SetArea then moves the flight assignment,
 * unassigning the old area before assigning the new one. Release clears it, GetSaveData stores
 * both areas by link id, and LinkData resolves them again.
 */
using UnityEngine;
using System.Collections.Generic;

public class TActionArea
{
    public ActionArea   m_xSourceArea;
    public ActionArea   m_xActiveArea;

    public TActionArea()
    {

    }

    public bool isValid()
    {
        return (m_xActiveArea != null);
    }

    public ActionArea GetArea()
    {
        return m_xActiveArea;
    }

    public ActionArea GetMainArea()
    {
        return m_xSourceArea;
    }

    public void SetArea(ActionArea xArea, TFlightTask xFlightTask)
    {
        // Setting the same area again returns early, so the flight is not unassigned and then
        // reassigned.
        if (m_xActiveArea == xArea)
        {
            return;
        }

        // Clear old one
        if (m_xActiveArea != null)
        {
            m_xActiveArea.UnassignFlight();
        }

        m_xActiveArea = xArea;
        if(m_xActiveArea != null)
        {
            m_xActiveArea.AssignFlight(xFlightTask);

        }
    }

    public bool Allocate( TTask xTask )
    {
        // With no task-area group, the source area itself is the only candidate.
        if (m_xSourceArea.m_xTaskArea == null)
        {
            if (!m_xSourceArea.isAreaAvailable(xTask.m_xFlightTask.m_xVehicle))
            {
                return false;
            }
            SetArea(m_xSourceArea, xTask.m_xFlightTask);
            
            return true;
        }

        // If no case matches, or a loop finds no free area, control reaches the final return
        // false.
        switch (m_xSourceArea.m_xTaskArea.Assignment)
        {
            case ETaskAreaAssignment.Sequential:
                {
                    // Sequential allocation
                    foreach (ActionArea xArea in m_xSourceArea.m_xTaskArea.m_axActionArea)
                    {
                        if (!xArea.isAreaAvailable(xTask.m_xFlightTask.m_xVehicle))
                        {
                            continue;
                        }
                        SetArea(xArea, xTask.m_xFlightTask);
                        return true;
                    }
                    break;
                }

            case ETaskAreaAssignment.Random:
                {
                    // Random allocation
                    List<ActionArea> axAreas = new List<ActionArea>();
                    foreach (ActionArea xArea in m_xSourceArea.m_xTaskArea.m_axActionArea)
                    {
                        if (!xArea.isAreaAvailable(xTask.m_xFlightTask.m_xVehicle))
                        {
                            continue;
                        }
                        axAreas.Add(xArea);
                    }

                    if (axAreas.Count > 0)
                    {
                        // Range with int arguments excludes the maximum, so with 3 free areas the
                        // index is 0, 1 or 2.
                        int iIndex = UnityEngine.Random.Range(0, axAreas.Count);
                        SetArea(axAreas[iIndex], xTask.m_xFlightTask);
                        return true;
                    }

                    break;
                }

            case ETaskAreaAssignment.Airstrip:
                {
                    // Pick closest to the airstrip
                    float  fMinDist = 0f;
                    ActionArea  xPickedArea = null;

                    // Unavailable areas are skipped; the area nearest the flight's airstrip
                    // taxi point wins, with ties kept by the first found.
                    foreach (ActionArea xArea in m_xSourceArea.m_xTaskArea.m_axActionArea)
                    {
                        if (!xArea.isAreaAvailable(xTask.m_xFlightTask.m_xVehicle))
                        {
                            continue;
                        }
                        float fDist = (xArea.transform.position - xTask.m_xFlightTask.m_xFlight.m_xAirstrip.m_xTaxiTransform.position).magnitude;
                        // The null check seeds fMinDist from the first free area, so the 0 start
                        // value is never compared. With free areas 12 then 8 units from the taxi
                        // point, the 8-unit area is kept.
                        if (xPickedArea == null || fDist < fMinDist)
                        {
                            fMinDist = fDist;
                            xPickedArea = xArea;
                        }
                    }
                    if (xPickedArea == null)
                    {
                        return false;
                    }
                    SetArea(xPickedArea, xTask.m_xFlightTask);
                    return true;
                }
        }

        return false;
    }

    public void Release()
    {
        // Passing null unassigns the current area and leaves m_xActiveArea null, so isValid then
        // returns false.
        SetArea(null, null);
    }

    //--------------------------------------------------------------------------------------
    public void LoadData(GameActionAreaData gameActionAreaData)
    {
    }

    public void LinkData(TGameState gameState, GameActionAreaData gameActionAreaData )
    {
        // Needs every ActionArea already registered in the game state, because both references are
        // resolved from it by guid. No AssignFlight is called, so the areas' own assignment state
        // is left as it is.
        m_xSourceArea = gameState.GetItemForGuid<ActionArea>(gameActionAreaData.sourceAreaGuid);
        m_xActiveArea = gameState.GetItemForGuid<ActionArea>(gameActionAreaData.activeAreaGuid);
    }

    public GameActionAreaData GetSaveData()
    {
        GameActionAreaData gameActionAreaData = new GameActionAreaData();
        // A null area leaves its guid field at the default, and LinkData later looks up whatever
        // is stored there.
        if (m_xSourceArea != null)
        {
            gameActionAreaData.sourceAreaGuid = m_xSourceArea.m_xLinkId.m_sId;
        }
        if (m_xActiveArea != null)
        {
            gameActionAreaData.activeAreaGuid = m_xActiveArea.m_xLinkId.m_sId;
        }
        return gameActionAreaData;
    }
}
