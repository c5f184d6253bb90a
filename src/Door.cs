/*
 * Slides a door between its start position and that position plus OpenOffset through a state
 * machine of closed, optional delay, opening, open, optional delay and closing. Open and Close
 * only set the target state, reverse a slide or delay already under way and pass the same call to
 * each sub door. Update then advances one step at a time while the state differs from the target.
 * One m_fTime countdown serves both delays and slides, and ShowWhenOpen is shown when opening
 * begins and hidden once fully closed.
 */
using UnityEngine;

/// <summary>
/// Door.
/// </summary>
public class Door : MonoBehaviour
{
	[HideInInspector]
	public Vector3 m_vInitialPos;

	public Vector3 OpenOffset = new Vector3( 0.0f, 0.0f, 0.0f );
	[HideInInspector]
	public EDoorState m_eState;
	[HideInInspector]
	public EDoorState m_eTargetState;
	[HideInInspector]
	public float m_fTime;
    public float TransitionTime = 5.0f;
	public bool Opened;
    public float TransitionStartDelay = 0.0f;
    public Door[] SubDoors;
    public GameObject ShowWhenOpen; // an object to be shown pending on the door opeing

    /// <summary>
    /// Only entering Closed hides ShowWhenOpen; showing it happens in Update when an opening
    /// starts.
    /// </summary>
    void SetState(EDoorState eState)
    {
        if (m_eState == eState) return;
        if (eState == EDoorState.Closed && ShowWhenOpen != null)
            ShowWhenOpen.SetActive(false);

        m_eState = eState;
    }

	public void Open()
	{
		m_eTargetState = EDoorState.Open;
		switch( m_eState )
		{
            // A pending close is cancelled: the door has not moved yet, so it returns straight to
            // Open with no countdown.
            case EDoorState.ClosingDelay:
                SetState(EDoorState.Open);
                m_fTime = 0.0f;
                break;
            case EDoorState.Closing:
                SetState(EDoorState.Opening);
				// Reversing mid-slide keeps the position: with TransitionTime 5 and 2 s of closing
				// left (0.4 of OpenOffset), opening resumes with 3 s left, also at 0.4.
				m_fTime = TransitionTime - m_fTime;
				break;
		}
        foreach (Door subDoor in SubDoors)
            subDoor.Open();
	}

	public void Close()
	{
		m_eTargetState = EDoorState.Closed;
		switch( m_eState )
		{
            case EDoorState.OpeningDelay:
                SetState(EDoorState.Closed);
                m_fTime = 0.0f;
                break;
            case EDoorState.Opening:
                SetState(EDoorState.Closing);
				m_fTime = TransitionTime - m_fTime;
				break;
		}
        foreach (Door subDoor in SubDoors)
            subDoor.Close();
    }

    // Use this for initialization
    void Start ()
	{
		// The position at Start counts as the closed position, even when Opened is set.
		m_vInitialPos = transform.localPosition;

		if( Opened )
		{
			m_eState = m_eTargetState = EDoorState.Open;
			transform.localPosition = m_vInitialPos + OpenOffset;
		}
		else
		{
			m_eState = m_eTargetState = EDoorState.Closed;
		}
		m_fTime = 0.0f;
        if (ShowWhenOpen != null)
            ShowWhenOpen.SetActive(m_eState == EDoorState.Open);
    }

    // Update is called once per frame
    void Update()
	{
		if( m_eState == m_eTargetState ) return;

		// The countdown runs before any state change, so delay and slide states advance only once
		// it reaches zero.
		if( m_fTime > 0.0f )
		{
			m_fTime -= MainGame.me.Game.GetDeltaTime;
			if( m_fTime < 0.0f ) m_fTime = 0.0f;
			switch( m_eState )
			{
				case EDoorState.Closing:
					// Closing scales the offset down with the remaining time and opening scales it
					// up, so each ends exactly at closed or open when m_fTime hits 0.
					transform.localPosition = m_vInitialPos + ( m_fTime / TransitionTime ) * OpenOffset;
					break;
				case EDoorState.Opening:
					transform.localPosition = m_vInitialPos + ( 1.0f - ( m_fTime / TransitionTime ) ) * OpenOffset;
					break;
			}
			if( m_fTime > 0.0f ) return;
		}

		switch( m_eState )
		{
            case EDoorState.Closed:
                if (TransitionStartDelay > 0.0f)
                {
                    SetState(EDoorState.OpeningDelay);
                    m_fTime = TransitionStartDelay;
                }
                else
                {
                    SetState(EDoorState.Opening);
                    m_fTime = TransitionTime;
                }
                if (ShowWhenOpen != null)
                    ShowWhenOpen.SetActive(true);
                break;
            case EDoorState.OpeningDelay:
                SetState(EDoorState.Opening);
                m_fTime = TransitionTime;
				break;
			case EDoorState.Opening:
                SetState(EDoorState.Open);
                break;
			case EDoorState.Open:
                if (TransitionStartDelay > 0.0f)
                {
                    SetState(EDoorState.ClosingDelay);
                    m_fTime = TransitionStartDelay;
                }
                else
                {
                    SetState(EDoorState.Closing);
                    m_fTime = TransitionTime;
                }
                break;
            case EDoorState.ClosingDelay:
                SetState(EDoorState.Closing);
                m_fTime = TransitionTime;
                break;
            case EDoorState.Closing:
				SetState(EDoorState.Closed);
				break;
		}

    }
}
