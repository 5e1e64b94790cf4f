/*
 * Scores a weapon config in [0,1] by favouring high damage, long cooldown and melee type, blending
 * the three sub-scores by the weights set at construction.
 */
using System;

namespace WeaponGA
{
    public sealed class HighDamageHighCooldownAffinity : ICharacterAffinity
    {
        private readonly float _damageScale;
        private readonly float _cdMin;
        private readonly float _cdMax;
        private readonly float _damageWeight;
        private readonly float _cooldownWeight;
        private readonly float _meleeWeight;

        public HighDamageHighCooldownAffinity(float damageScale = 25f, float cdMin = 1f, float cdMax = 3f, float damageWeight = 0.40f, float cooldownWeight = 0.30f, float meleeWeight = 0.30f)
        {
            _damageScale = damageScale;
            _cdMin = cdMin;
            _cdMax = cdMax;
            _damageWeight = damageWeight;
            _cooldownWeight = cooldownWeight;
            _meleeWeight = meleeWeight;
        }

        public float Preference(WeaponConfig cfg)
        {
            float dmg = cfg.Damage;
            float cd = cfg.Cooldown;
            // Floors the scale so that a zero or negative setting cannot divide by zero.
            float scale = MathF.Max(0.001f, _damageScale);
            // Damage saturates toward 1 rather than growing linearly: with the default scale of
            // 25, damage 25 gives 1 - e^-1 ≈ 0.63, damage 50 gives about 0.86, and zero damage
            // gives 0.
            float dScaled = 1f - MathF.Exp(-dmg / scale);
            float cScaled;
            // Cooldown ramps linearly from 0 at cdMin to 1 at cdMax, so with the defaults a
            // cooldown of 2 gives 0.5.
            if (cd <= _cdMin) cScaled = 0f;
            else if (cd >= _cdMax) cScaled = 1f;
            else cScaled = (cd - _cdMin) / (_cdMax - _cdMin);
            float melee = cfg.WeaponType == WeaponType.Melee ? 1f : 0f;
            float total = _damageWeight + _cooldownWeight + _meleeWeight;
            if (total <= 0f) total = 1f;
            float score = (dScaled * _damageWeight + cScaled * _cooldownWeight + melee * _meleeWeight) / total;
            return Clamp01(score);
        }

        private static float Clamp01(float v) => v < 0f ? 0f : (v > 1f ? 1f : v);
    }
}
