/*
 * Moves a projectile along a first leg in the aimed direction, then along a second leg rotated by
 * a corner angle. While still on the first leg it can bend part of the way toward the second.
 */
using UnityEngine;
using WeaponGA;

public class ProjectileLShape : ProjectileBase
{
    float _cornerAngleDeg;
    float _legLengthRatio;
    float _turnSmoothness;
    TurnDirection _turnDir;

    Vector2 _dirLeg1;
    Vector2 _dirLeg2;

    float _leg1Distance;
    float _leg2Distance;

    float _totalTravelOnLeg1;

    /// <summary>
    /// Must run after Init, because it reads the _direction and MaxRange stored there.
    /// </summary>
    public void SetLShapeParams(float cornerAngleDeg, float legLengthRatio, float turnSmoothness, TurnDirection turnDir)
    {
        _cornerAngleDeg = cornerAngleDeg;
        _legLengthRatio = legLengthRatio;
        _turnSmoothness = turnSmoothness;
        _turnDir = turnDir;

        _dirLeg1 = _direction.normalized;

        // Left gives a positive, counterclockwise angle and right a clockwise one, applied through
        // the standard 2D rotation below.
        float signedAngle = Mathf.Deg2Rad * (_turnDir == TurnDirection.Left ? _cornerAngleDeg : -_cornerAngleDeg);

        Vector2 rotated = new Vector2(
            _dirLeg1.x * Mathf.Cos(signedAngle) - _dirLeg1.y * Mathf.Sin(signedAngle),
            _dirLeg1.x * Mathf.Sin(signedAngle) + _dirLeg1.y * Mathf.Cos(signedAngle)
        );

        _dirLeg2 = rotated.normalized;

        // Splits MaxRange by the ratio: MaxRange 12 with ratio 0.5 gives leg1 8 and leg2 4.
        _leg1Distance = MaxRange / (1f + _legLengthRatio);
        _leg2Distance = _leg1Distance * _legLengthRatio;

        _totalTravelOnLeg1 = 0f;
    }

    protected override void Update()
    {
        float frameDistance = _speed * Time.deltaTime;

        if (_totalTravelOnLeg1 < _leg1Distance)
        {
            Vector2 step = _dirLeg1 * frameDistance;

            if (_turnSmoothness > 0f)
            {
                float tLinear = _totalTravelOnLeg1 / _leg1Distance;
                tLinear = Mathf.Clamp01(tLinear);

                // Smoothness scales how far the heading blends: with 0.5, halfway along leg1 the
                // heading is a quarter of the way to leg2. Vector2.Lerp clamps t at 1.
                float t = tLinear * _turnSmoothness;
                Vector2 blended = Vector2.Lerp(_dirLeg1, _dirLeg2, t);
                step = blended.normalized * frameDistance;
            }

            transform.position = (Vector2)transform.position + step;
            // Counts frame distance rather than actual displacement, so leg1 ends after
            // _leg1Distance of travel, whatever the blend.
            _totalTravelOnLeg1 += frameDistance;
        }
        else
        {
            // After leg1 the projectile keeps flying along leg2 until the base range check
            // destroys it.
            Vector2 step = _dirLeg2 * frameDistance;
            transform.position = (Vector2)transform.position + step;
        }

        base.Update();
    }
}
