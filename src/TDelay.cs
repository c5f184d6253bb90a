using UnityEngine;

/// <summary>
/// Runs the action once the current frame count reaches the stamped frame; with the default delay
/// of 1 the action fires on the next frame, and a delay of 0 fires on the first check.
/// </summary>
public class TFrameDelay : IDelay
{
    int m_iFrame;
    System.Action m_xUpdateAction;

    public TFrameDelay(System.Action xAction, int iFrameDelay=1)
    {
        // save calc frame time stamp
        m_iFrame = Time.frameCount + iFrameDelay;
        // save the action
        m_xUpdateAction = xAction;
    }

    #region IDelay implementation

    /// <summary>
    /// Returns true only on the call that runs the action, so the caller can drop this delay then.
    /// </summary>
    public bool Execute()
    {
        // out update if frame not timed out
        if (Time.frameCount < m_iFrame) return false;
        // execute our function
        m_xUpdateAction();
        // yes executed
        return true;
    }

    #endregion
}

/// <summary>
/// Counts on fixed time, which steps in physics ticks, so the action can fire up to one fixed step
/// later than requested.
/// </summary>
public class TTimeDelay : IDelay
{
    float m_fTime;
    System.Action m_xUpdateAction;
    
    public TTimeDelay(System.Action xAction, float fTimeDelay=1)
    {
        // save calc frame time stamp
        m_fTime = Time.fixedTime + fTimeDelay;
        // save the action
        m_xUpdateAction = xAction;
    }

    #region IDelay implementation
    
    public bool Execute()
    {
        // out update if frame not timed out
        if (Time.fixedTime < m_fTime) return false;
        // execute our function
        m_xUpdateAction();
        // yes executed
        return true;
    }
    
    #endregion
}
