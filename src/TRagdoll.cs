/*
 * Skeleton constraint kinds, and axis rotate or move modifier types.
 */
using UnityEngine;

public enum ESkeletonConstraintType
{
  None,
  Aim,
  AimBoth,
};

public enum ESkeletonModifierType
{
  RotateX,
  RotateY,
  RotateZ,
  MoveX,
  MoveY,
  MoveZ,
};
