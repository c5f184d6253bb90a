using UnityEngine;

/// <summary>
/// MultiDoors.
/// </summary>
public class MultiDoors : MonoBehaviour
{
	[HideInInspector]
	public Door[] m_axDoor;
	public bool AutoOpen;
    /// <summary>
    /// While Locked, Open, Close and auto-opening all do nothing.
    /// </summary>
    public bool Locked = true;

	public void Open()
	{
        if (Locked) return;
		foreach( Door xDoor in m_axDoor ) xDoor.Open();
	}

	public void Close()
	{
        if (Locked) return;
		foreach( Door xDoor in m_axDoor ) xDoor.Close();
	}

    // Use this for initialization
    void Start ()
	{
		m_axDoor = GetComponentsInChildren<Door>();
	}

    // Update is called once per frame
    void Update()
	{
        if (Locked) return;
        // Auto-open only works while a main camera exists.
        if ( !AutoOpen ) return; if( Camera.main == null ) return;
		Vector3 vCamPos = Camera.main.transform.position;
		float l = ( vCamPos - transform.position ).magnitude;
		// Open within 50 units, close beyond 60; between them the door keeps its state, which
		// avoids flicker at the boundary.
		if( l < 50.0f ) Open();
		if( l > 60.0f ) Close();
	}
}
