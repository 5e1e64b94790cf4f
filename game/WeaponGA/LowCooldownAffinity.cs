/*
 * Scores a weapon config on cooldown alone, giving 1 to short cooldowns and falling linearly to 0
 * at the ideal maximum.
 */
namespace WeaponGA
{
    public sealed class LowCooldownAffinity : ICharacterAffinity
    {
        private readonly float _idealMin;
        private readonly float _idealMax;

        public LowCooldownAffinity(float idealMin = 0.25f, float idealMax = 1f)
        {
            _idealMin = idealMin;
            _idealMax = idealMax;
        }

        public float Preference(WeaponConfig cfg)
        {
            float cd = cfg.Cooldown;
            if (cd <= _idealMin) return 1f;
            if (cd >= _idealMax) return 0f;
            // With the defaults, a cooldown of 0.625 gives t = 0.5 and a preference of 0.5.
            float t = (cd - _idealMin) / (_idealMax - _idealMin);
            return 1f - t;
        }
    }
}
