namespace WeaponGA
{
    /// <summary>Context supplied to <see cref="IFitnessEvaluator"/>: per-run theme + affinity.</summary>
    public sealed class FitnessContext
    {
        public WeaponElement PlanetElement;
        public ICharacterAffinity CharacterAffinity;
    }

    /// <summary>
    /// Simple fitness: thematic match + character preference, both in [0,1].
    /// Returns the weighted sum of both; higher = better.
    /// </summary>
    public sealed class ThemePreferenceFitness : IFitnessEvaluator
    {
        /// <summary>
        /// With both weights at 0.5 the result stays in [0,1]; other weights change that range.
        /// </summary>
        public float ThemeWeight = 0.5f;
        public float PrefWeight = 0.5f;

        public float Evaluate(WeaponConfig cfg, FitnessContext ctx)
        {
            // Matching is all-or-nothing, and a planet element of None matches only weapons whose
            // element is also None.
            float match = cfg.Element == ctx.PlanetElement ? 1f : 0f;
            // A missing affinity scores 0, so the theme term alone decides.
            float prefRaw = ctx.CharacterAffinity != null ? ctx.CharacterAffinity.Preference(cfg) : 0f;
            float pref = Clamp01(prefRaw);
            return ThemeWeight * match + PrefWeight * pref;
        }

        private static float Clamp01(float v) => v < 0f ? 0f : (v > 1f ? 1f : v);
    }
}
