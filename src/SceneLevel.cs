/*
 * Switches two lists of transforms in opposite directions: enabled activates Show and deactivates
 * Hide, disabled does the reverse. This also runs in edit mode, following the component's own
 * enable and disable.
 */
using UnityEngine;

/// <summary>
/// SceneLevel.
/// </summary>
[ExecuteInEditMode]
public class SceneLevel : MonoBehaviour
{
	public int Level;
	public bool Enabled;
	public Transform[] Show;
	public Transform[] Hide;
	[HideInInspector]
	public bool m_bEnabled = true;

	public void SetEnabled( bool bEnable, bool bForce = false )
	{
		// Without bForce, a call that matches m_bEnabled does nothing; Start forces because
		// m_bEnabled defaults to true, so an earlier SetEnabled(true) would leave the lists
		// untouched.
		if( bEnable == m_bEnabled && !bForce ) return;
		m_bEnabled = bEnable;
		if( Show != null )
		{
			foreach( Transform xTransform in Show ) if( xTransform != null ) xTransform.gameObject.SetActive( m_bEnabled );
		}
		if( Hide != null )
		{
			foreach( Transform xTransform in Hide ) if( xTransform != null ) xTransform.gameObject.SetActive( !m_bEnabled );
		}
	}

	void OnDisable()
	{
		SetEnabled( false, false );
	}

	void OnEnable()
	{
		SetEnabled( true, false );
	}

	// Use this for initialization
	void Start()
	{
		SetEnabled( Enabled, true );
	}

	// Update is called once per frame
	void Update()
	{
	}
}
