/*
 * Each frame, also in edit mode, turns this transform to face Target; AimBoth then turns Target to
 * face back, so the two point at each other.
 */
using UnityEngine;

/// <summary>
/// SkeletonConstraint.
/// </summary>
[ExecuteInEditMode]
public class SkeletonConstraint : MonoBehaviour
{
	public ESkeletonConstraintType Constraint;
	public Transform Target;

	void Update ()
	{
		switch( Constraint )
		{
			case ESkeletonConstraintType.Aim:
				if( Target != null ) transform.LookAt( Target );
				break;
			case ESkeletonConstraintType.AimBoth:
				if( Target != null )
				{
					transform.LookAt( Target );
					Target.LookAt( transform );
				}
				break;
		}
	}
}
