/*
 * Holds scene-wide environment settings, such as an outside temperature defaulting to 28,
 * reachable through the static me field.
 */
using UnityEngine;

[System.Serializable]
public class TEnvironment
{
    public float OusideTemp = 28.0f;
}

/// <summary>
/// GameEnvironment.
/// </summary>
public class GameEnvironment : MonoBehaviour
{
    public static GameEnvironment me;
    public TEnvironment Environment = new TEnvironment();

    public GameEnvironment()
    {
        me = this;
    }
}
