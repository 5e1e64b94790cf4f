/*
 * Flies straight ahead while adding a sideways sine term perpendicular to the aim.
 */
using UnityEngine;

public class ProjectileSinusoidal : ProjectileBase
{
    float _amplitude;
    float _frequency;
    Vector2 _perp;
    float _age;

    public void SetSinusoidalParams(float amplitude, float frequency)
    {
        _amplitude = amplitude;
        _frequency = frequency;
        // The perpendicular is the direction turned 90 degrees counterclockwise, so Init must have
        // set _direction first.
        _perp = new Vector2(-_direction.y, _direction.x);
    }

	protected override void Update()
	{
        _age += Time.deltaTime;

        Vector2 forwardStep = _speed * Time.deltaTime * _direction;
        // The sine is applied as a lateral speed: amplitude is the peak sideways speed in units
        // per second, and frequency is cycles per second of age.
        float offset = _amplitude * Mathf.Sin(_frequency * _age * Mathf.PI * 2f);
        Vector2 lateralVelocity = _perp * offset;

        transform.position = (Vector2) transform.position + forwardStep + lateralVelocity * Time.deltaTime;

        base.Update();
	}
}
