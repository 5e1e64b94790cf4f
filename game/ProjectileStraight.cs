/*
 * Moves in a straight line at constant speed each frame, then runs the base range check.
 */
using UnityEngine;

public class ProjectileStraight : ProjectileBase
{
	protected override void Update()
	{
        Vector3 moveVec = (Vector3)_direction * _speed * Time.deltaTime;
        transform.position += moveVec;
        base.Update();
	}
}
