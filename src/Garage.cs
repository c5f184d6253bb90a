/*
 * An empty subclass that adds nothing to its GameBuilding base.
 */
using UnityEngine;

public class Garage : GameBuilding
{
}
