using UnityEngine;

/// <summary>
/// The suspension of the vehicle's wheel colliders while the player drives (no physics is run
/// here, so it holds nothing); the vehicle turns it off under AI.
/// </summary>
public class EasySuspension : MonoBehaviour
{
}
