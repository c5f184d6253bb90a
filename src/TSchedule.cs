/*
 * Stores timed events in a list and refuses any new event whose time span touches one already
 * stored. Each span runs from its start time for a duration in minutes, and AddEvent checks every
 * stored event before appending.
 */
using System;
using System.Collections.Generic;

/// <summary>
/// Keeps track of events across a timeline. Knows if this timeline overlaps existing events and if needed deny them.
/// </summary>
public class TScheduleEvent
{
    public DateTime m_xTime;
    public int m_iDuration;

    public object m_xEvent;

    /// <summary>
    /// Uses closed intervals. For example, a stored event at 10:00 for 30 minutes ends at 10:30,
    /// and a new event starting at 10:30 still counts as overlapping. The third test catches a new
    /// span that fully contains the stored one.
    /// </summary>
    public bool isOverlap(DateTime xTime, int iDuration)
    {
        DateTime xStartPoint = xTime;
        DateTime xEndPoint = xTime.AddMinutes(iDuration);
        DateTime xOtherStartPoint = m_xTime;
        DateTime xOtherEndPoint = m_xTime.AddMinutes(m_iDuration);

        // Check for one end in the middle
        if ((xStartPoint >= xOtherStartPoint && xStartPoint <= xOtherEndPoint) ||
            (xEndPoint >= xOtherStartPoint && xEndPoint <= xOtherEndPoint) ||
            (xStartPoint < xOtherStartPoint && xEndPoint > xOtherEndPoint))
            return true;

        return false;
    }
}

public class TSchedule
{
    public object m_xOwner;

    public List<TScheduleEvent> m_axEvent = new List<TScheduleEvent>();

    public bool isOverlap(DateTime xTime, int iDuration)
    {

        foreach (TScheduleEvent e in m_axEvent)
        {
            if (e.isOverlap(xTime, iDuration))
                return true;
        }

        return false;
    }

    public bool AddEvent(object xEvent, DateTime xTime, int iDuration)
    {
        // On an empty list nothing overlaps, so the first event is always added.
        if (isOverlap(xTime, iDuration))
            return false;

        m_axEvent.Add(new TScheduleEvent() { m_xEvent = xEvent, m_xTime = xTime, m_iDuration = iDuration });

        return true;
    }

    public void Clear()
    {
        m_axEvent.Clear();
    }
}
