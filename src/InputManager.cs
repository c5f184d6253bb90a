using UnityEngine;

public class InputManager : MonoBehaviour
{
	void Start()
	{
		// Survives scene loads so input keeps updating.
		DontDestroyOnLoad( gameObject );
		
		TInput.Start();
	}
	
	// Update is called once per frame
	void Update () 
	{
		TInput.Update();
	}
}
