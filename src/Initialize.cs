/*
 * Base for linked behaviours that must implement a PostStart step.
 */
using UnityEngine;

public abstract class Initialize : MonoBehaviourLink
{
    public abstract void PostStart();
}
