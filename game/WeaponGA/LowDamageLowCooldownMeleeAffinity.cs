/*
 * Scores a weapon config in [0,1], favouring short cooldown, low damage and melee type. Cooldown
 * and damage each score 1 at or below their ideal and fall linearly to 0 at their max, and the
 * three sub-scores are blended by their weights.
 */
namespace WeaponGA
{
    public sealed class LowDamageLowCooldownMeleeAffinity : ICharacterAffinity
    {
        private readonly float _cdIdeal;
        private readonly float _cdMax;
        private readonly float _dmgIdeal;
        private readonly float _dmgMax;
        private readonly float _cooldownWeight;
        private readonly float _damageWeight;
        private readonly float _meleeWeight;

        public LowDamageLowCooldownMeleeAffinity(
            float cdIdeal = 0.75f,
            float cdMax = 1.5f,
            float dmgIdeal = 10f,
            float dmgMax = 17f,
            float cooldownWeight = 0.35f,
            float damageWeight = 0.15f,
            float meleeWeight = 0.50f)
        {
            _cdIdeal = cdIdeal;
            _cdMax = cdMax;
            _dmgIdeal = dmgIdeal;
            _dmgMax = dmgMax;
            _cooldownWeight = cooldownWeight;
            _damageWeight = damageWeight;
            _meleeWeight = meleeWeight;
        }

        public float Preference(WeaponConfig cfg)
        {
            float cd = cfg.Cooldown;
            float dmg = cfg.Damage;
            float scoreCd;
            if (cd <= _cdIdeal) scoreCd = 1f;
            else if (cd >= _cdMax) scoreCd = 0f;
            else
            {
                // With the defaults, a cooldown of 1.125 sits halfway between 0.75 and 1.5, so
                // scoreCd is 0.5.
                float t = (cd - _cdIdeal) / (_cdMax - _cdIdeal);
                scoreCd = 1f - t;
            }
            float scoreDmg;
            if (dmg <= _dmgIdeal) scoreDmg = 1f;
            else if (dmg >= _dmgMax) scoreDmg = 0f;
            else
            {
                // With the defaults, damage 13.5 gives t = 0.5 and a scoreDmg of 0.5.
                float t = (dmg - _dmgIdeal) / (_dmgMax - _dmgIdeal);
                scoreDmg = 1f - t;
            }
            float melee = cfg.WeaponType == WeaponType.Melee ? 1f : 0f;
            float total = _cooldownWeight + _damageWeight + _meleeWeight;
            // A zero or negative weight sum is replaced by 1 so that the division cannot fail, and
            // the score is then the plain weighted sum.
            if (total <= 0f) total = 1f;
            // The default weights sum to 1.0, so a melee weapon whose other two sub-scores are
            // both 0 still scores 0.5.
            float score = (scoreCd * _cooldownWeight + scoreDmg * _damageWeight + melee * _meleeWeight) / total;
            return Clamp01(score);
        }

        private static float Clamp01(float v) => v < 0f ? 0f : (v > 1f ? 1f : v);
    }
}
