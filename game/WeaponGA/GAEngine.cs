/*
 * Runs a seeded genetic algorithm over WeaponGenome values and replaces the whole population once
 * per EvolveOneGeneration call. Each generation first scores every genome through Decoder.Decode
 * and the injected IFitnessEvaluator into a fitness list that is index-aligned with the
 * population. It then copies the top elite fraction and fills the remaining slots with children
 * made by tournament selection, optional blend crossover and mutation. All randomness comes from
 * one Random seeded from GASettings.Seed, so reordering, adding or removing any Rand call changes
 * every later result for the same seed. Numeric genes are pulled back inside the GASettings bounds
 * after crossover and mutation, while enum genes are only ever reassigned among their defined
 * values.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace WeaponGA
{
    public sealed class GAEngine
    {
        /// <summary>
        /// Bounds and rates are read from this object at each use, so changes to its fields take
        /// effect on the next draw.
        /// </summary>
        private readonly GASettings _settings;
        private readonly IFitnessEvaluator _fitness;
        /// <summary>
        /// The single source of randomness for selection, crossover, mutation and enum flips.
        /// </summary>
        private readonly Random _rng;

        /// <summary>
        /// Returns the live internal list, not a copy; its contents are cleared and refilled at the
        /// end of each EvolveOneGeneration.
        /// </summary>
        public IReadOnlyList<WeaponGenome> Population => _population;

        private readonly List<WeaponGenome> _population = new();
        /// <summary>
        /// Entry i is the fitness of _population[i] as of the last EvaluateAll; it goes stale when
        /// the population is replaced, until EvaluateAll runs again.
        /// </summary>
        private readonly List<float> _fitnessCache = new();

        /// <summary>
        /// Stores clones of the initial genomes rather than the caller's instances.
        /// </summary>
        public GAEngine(GASettings settings, IFitnessEvaluator fitness, IEnumerable<WeaponGenome> initialPopulation)
        {
            _settings = settings;
            _fitness = fitness;
            _rng = new Random(_settings.Seed);
            _population.AddRange(initialPopulation.Select(g => g.Clone()));
        }

        /// <summary>
        /// Rebuilds the fitness list from scratch in population order, calling the evaluator once
        /// per genome.
        /// </summary>
        public void EvaluateAll(FitnessContext ctx)
        {
            _fitnessCache.Clear();
            foreach (var g in _population)
            {
                var cfg = Decoder.Decode(g);
                _fitnessCache.Add(_fitness.Evaluate(cfg, ctx));
            }
        }

        public void EvolveOneGeneration(FitnessContext ctx)
        {
            // With no genomes there is nothing to rank, and TournamentPick would have no index to
            // draw.
            if (_population.Count == 0) return;

            // This has to come before selection, because both the elite ranking and TournamentPick
            // read _fitnessCache by population index.
            EvaluateAll(ctx);

            // 1) ELITISM
            int n = _population.Count;
            // Example: 20 genomes with a fraction of 0.1 gives floor(2.0) = 2 elites; the default
            // fraction of 0 gives none.
            int eliteCount = Math.Max(0, (int)Math.Floor(n * _settings.ElitismFraction));
            // OrderByDescending is a stable sort, so genomes with equal fitness keep their
            // population order.
            var order = Enumerable.Range(0, n)
                                  .OrderByDescending(i => _fitnessCache[i])
                                  .ToArray();

            var next = new List<WeaponGenome>(n);
            // Elites are added as clones of the best-ranked genomes and skip crossover and
            // mutation.
            for (int i = 0; i < eliteCount; i++) next.Add(_population[order[i]].Clone());

            // 2) FILL VIA TOURNAMENT + XOVER + MUT
            while (next.Count < n)
            {
                // The two picks are independent, so both can return the same genome.
                var p1 = TournamentPick();
                var p2 = TournamentPick();

                // Children start as clones, so the edits below are made to the copies and not to
                // the parents that later tournaments in this loop can still pick.
                var c1 = p1.Clone();
                var c2 = p2.Clone();

                // At the default rate of 0.85, about 85% of pairs are blended; the rest go to
                // mutation as plain clones.
                if (Rand() < _settings.CrossoverRate)
                    UniformHybridCrossover(ref c1, ref c2, p1, p2);

                // per-gene mutations, then optional saltation
                c1 = Mutate(c1);
                c2 = Mutate(c2);


                // prevent homogenous populations
                TryAddUnique(next, c1);
                // The second child is only added if there is room, so with an odd number of open
                // slots the last pair contributes one child.
                if (next.Count < n) TryAddUnique(next, c2);
            }

            // Trims the list to exactly n if it has grown beyond that.
            if (next.Count > n) next.RemoveRange(n, next.Count - n);

            // After this swap, _fitnessCache no longer matches the population until EvaluateAll
            // runs again.
            _population.Clear();
            _population.AddRange(next);
        }

        // ---------- Selection ----------

        private WeaponGenome TournamentPick()
        {
            // The -1 is replaced by the first drawn index whose fitness is above negative
            // infinity.
            int bestIdx = -1;
            float bestFit = float.NegativeInfinity;
            // Draws TournamentSize indices with replacement and keeps the fittest; the strict
            // comparison keeps the earliest draw on ties. A larger size raises selection pressure,
            // e.g. 5 draws out of 20 genomes.
            for (int i = 0; i < _settings.TournamentSize; i++)
            {
                int idx = _rng.Next(_population.Count);
                if (_fitnessCache[idx] > bestFit)
                {
                    bestFit = _fitnessCache[idx];
                    bestIdx = idx;
                }
            }
            return _population[bestIdx];
        }

        // ---------- Crossover ----------

        private void UniformHybridCrossover(ref WeaponGenome c1, ref WeaponGenome c2, WeaponGenome p1, WeaponGenome p2)
        {
            // categorical / boolean: uniform swap
            c1.WeaponType = Rand() < 0.5f ? p1.WeaponType : p2.WeaponType;
            // Each child chooses its parent independently for every enum gene, so both children
            // can inherit the same parent's value.
            c2.WeaponType = Rand() < 0.5f ? p1.WeaponType : p2.WeaponType;
            c1.Element = Rand() < 0.5f ? p1.Element : p2.Element;
            c2.Element = Rand() < 0.5f ? p1.Element : p2.Element;
            c1.Spread = Rand() < 0.5f ? p1.Spread : p2.Spread;
            c2.Spread = Rand() < 0.5f ? p1.Spread : p2.Spread;



            // numeric: BLX-α when allowed
            c1.Spread_Shotgun_PelletCount = BLX(p1.Spread_Shotgun_PelletCount, p2.Spread_Shotgun_PelletCount, _settings.BLXAlpha);
            // BLX uses only the min and max of its two inputs, so swapping the arguments gives the
            // same interval; the two children are independent draws from it.
            c2.Spread_Shotgun_PelletCount = BLX(p2.Spread_Shotgun_PelletCount, p1.Spread_Shotgun_PelletCount, _settings.BLXAlpha);

            c1.Spread_Shotgun_ConeAngle = BLX(p1.Spread_Shotgun_ConeAngle, p2.Spread_Shotgun_ConeAngle, _settings.BLXAlpha);
            c2.Spread_Shotgun_ConeAngle = BLX(p2.Spread_Shotgun_ConeAngle, p1.Spread_Shotgun_ConeAngle, _settings.BLXAlpha);

            c1.Spread_Sinusoidal_Amplitude = BLX(p1.Spread_Sinusoidal_Amplitude, p2.Spread_Sinusoidal_Amplitude, _settings.BLXAlpha);
            c2.Spread_Sinusoidal_Amplitude = BLX(p2.Spread_Sinusoidal_Amplitude, p1.Spread_Sinusoidal_Amplitude, _settings.BLXAlpha);

            c1.Spread_Sinusoidal_Frequency = BLX(p1.Spread_Sinusoidal_Frequency, p2.Spread_Sinusoidal_Frequency, _settings.BLXAlpha);
            c2.Spread_Sinusoidal_Frequency = BLX(p2.Spread_Sinusoidal_Frequency, p1.Spread_Sinusoidal_Frequency, _settings.BLXAlpha);


            c1.Spread_LShape_CornerAngle = BLX(p1.Spread_LShape_CornerAngle, p2.Spread_LShape_CornerAngle, _settings.BLXAlpha);
            c2.Spread_LShape_CornerAngle = BLX(p2.Spread_LShape_CornerAngle, p1.Spread_LShape_CornerAngle, _settings.BLXAlpha);

            c1.Spread_LShape_LegLengthRatio = BLX(p1.Spread_LShape_LegLengthRatio, p2.Spread_LShape_LegLengthRatio, _settings.BLXAlpha);
            c2.Spread_LShape_LegLengthRatio = BLX(p2.Spread_LShape_LegLengthRatio, p1.Spread_LShape_LegLengthRatio, _settings.BLXAlpha);

            c1.Spread_LShape_TurnSmoothness = BLX(p1.Spread_LShape_TurnSmoothness, p2.Spread_LShape_TurnSmoothness, _settings.BLXAlpha);
            c2.Spread_LShape_TurnSmoothness = BLX(p2.Spread_LShape_TurnSmoothness, p1.Spread_LShape_TurnSmoothness, _settings.BLXAlpha);

            c1.Spread_LShape_TurnDirection = Rand() < 0.5f ? p1.Spread_LShape_TurnDirection : p2.Spread_LShape_TurnDirection;
            c2.Spread_LShape_TurnDirection = Rand() < 0.5f ? p1.Spread_LShape_TurnDirection : p2.Spread_LShape_TurnDirection;

            c1.MeleePattern = Rand() < 0.5f ? p1.MeleePattern : p2.MeleePattern;
            c2.MeleePattern = Rand() < 0.5f ? p1.MeleePattern : p2.MeleePattern;

            c1.Melee_Arc_ArcDegrees = BLX(p1.Melee_Arc_ArcDegrees, p2.Melee_Arc_ArcDegrees, _settings.BLXAlpha);
            c2.Melee_Arc_ArcDegrees = BLX(p2.Melee_Arc_ArcDegrees, p1.Melee_Arc_ArcDegrees, _settings.BLXAlpha);

            c1.Melee_Thrust_LungeDistance = BLX(p1.Melee_Thrust_LungeDistance, p2.Melee_Thrust_LungeDistance, _settings.BLXAlpha);
            c2.Melee_Thrust_LungeDistance = BLX(p2.Melee_Thrust_LungeDistance, p1.Melee_Thrust_LungeDistance, _settings.BLXAlpha);

            // Variables for Stats
            c1.Damage = BLX(p1.Damage, p2.Damage, _settings.BLXAlpha);
            c2.Damage = BLX(p2.Damage, p1.Damage, _settings.BLXAlpha);

            c1.Cooldown = BLX(p1.Cooldown, p2.Cooldown, _settings.BLXAlpha);
            c2.Cooldown = BLX(p2.Cooldown, p1.Cooldown, _settings.BLXAlpha);

            c1.Range = BLX(p1.Range, p2.Range, _settings.BLXAlpha);
            c2.Range = BLX(p2.Range, p1.Range, _settings.BLXAlpha);

            c1.Knockback = BLX(p1.Knockback, p2.Knockback, _settings.BLXAlpha);
            c2.Knockback = BLX(p2.Knockback, p1.Knockback, _settings.BLXAlpha);

            // enforce bounds
            Clamp(ref c1);
            // The widened BLX interval can leave the bounds: for Damage parents of 8 and 20, the
            // range 12 at alpha 0.3 gives [4.4, 23.6), which is clamped back to [8, 20].
            Clamp(ref c2);
        }

        // ---------- Mutation ----------

        private WeaponGenome Mutate(WeaponGenome g)
        {

            // Each enum gene is re-drawn with probability CategoricalPerGeneMutation (0.25 by
            // default), and FlipEnum always picks a different value.
            if (Rand() < _settings.CategoricalPerGeneMutation) g.WeaponType = FlipEnum(g.WeaponType);
            if (Rand() < _settings.CategoricalPerGeneMutation) g.Element = FlipEnum(g.Element);
            if (Rand() < _settings.CategoricalPerGeneMutation) g.Spread = FlipEnum(g.Spread);

            // Each numeric gene takes a small Creep step with probability NumericPerGeneMutation
            // (0.10 by default).
            if (Rand() < _settings.NumericPerGeneMutation) g.Spread_Shotgun_PelletCount = Creep(g.Spread_Shotgun_PelletCount, _settings.MinShotgunPelletCount, _settings.MaxShotgunPelletCount);
            if (Rand() < _settings.NumericPerGeneMutation) g.Spread_Shotgun_ConeAngle = Creep(g.Spread_Shotgun_ConeAngle, _settings.MinShotgunConeAngle, _settings.MaxShotgunConeAngle);
            if (Rand() < _settings.NumericPerGeneMutation) g.Spread_Sinusoidal_Amplitude = Creep(g.Spread_Sinusoidal_Amplitude, _settings.MinSinAmplitude, _settings.MaxSinAmplitude);
            if (Rand() < _settings.NumericPerGeneMutation) g.Spread_Sinusoidal_Frequency = Creep(g.Spread_Sinusoidal_Frequency, _settings.MinSinFrequency, _settings.MaxSinFrequency);
            if (Rand() < _settings.NumericPerGeneMutation) g.Spread_LShape_CornerAngle = Creep(g.Spread_LShape_CornerAngle, _settings.MinLShapeCornerAngle, _settings.MaxLShapeCornerAngle);
            if (Rand() < _settings.NumericPerGeneMutation) g.Spread_LShape_LegLengthRatio = Creep(g.Spread_LShape_LegLengthRatio, _settings.MinLShapeLegLengthRatio, _settings.MaxLShapeLegLengthRatio);
            if (Rand() < _settings.NumericPerGeneMutation) g.Spread_LShape_TurnSmoothness = Creep(g.Spread_LShape_TurnSmoothness, _settings.MinLShapeTurnSmoothness, _settings.MaxLShapeTurnSmoothness);
            if (Rand() < _settings.CategoricalPerGeneMutation) g.Spread_LShape_TurnDirection = FlipEnum(g.Spread_LShape_TurnDirection);

            if (Rand() < _settings.CategoricalPerGeneMutation) g.MeleePattern = FlipEnum(g.MeleePattern);
            if (Rand() < _settings.NumericPerGeneMutation) g.Melee_Arc_ArcDegrees = Creep(g.Melee_Arc_ArcDegrees, _settings.MinArcDegrees, _settings.MaxArcDegrees);
            if (Rand() < _settings.NumericPerGeneMutation) g.Melee_Thrust_LungeDistance = Creep(g.Melee_Thrust_LungeDistance, _settings.MinLungeDistance, _settings.MaxLungeDistance);

            //Functional Variables
            if (Rand() < _settings.NumericPerGeneMutation) g.Damage = Creep(g.Damage, _settings.MinDamage, _settings.MaxDamage);
            if (Rand() < _settings.NumericPerGeneMutation) g.Cooldown = Creep(g.Cooldown, _settings.MinCooldown, _settings.MaxCooldown);
            if (Rand() < _settings.NumericPerGeneMutation) g.Range = Creep(g.Range, _settings.MinRange, _settings.MaxRange);
            if (Rand() < _settings.NumericPerGeneMutation) g.Knockback = Creep(g.Knockback, _settings.MinKnockback, _settings.MaxKnockback);

            // occasional saltation on a few random genes
            if (Rand() < _settings.SaltationPerOffspring)
            {
                // number of genes to saltate between 1 and MaxSaltGenes
                int k = 1 + _rng.Next(_settings.MaxSaltGenes);

                // candidate actions: one for each numeric gene + a few important enums
                var numericActions = new List<Action>
                {
                    () => g.Damage = RandRange(_settings.MinDamage, _settings.MaxDamage),
                    () => g.Cooldown       = RandRange(_settings.MinCooldown, _settings.MaxCooldown),   
                    () => g.Range          = RandRange(_settings.MinRange, _settings.MaxRange),
                    () => g.Knockback = RandRange(_settings.MinKnockback, _settings.MaxKnockback),
                    () => g.Spread_Shotgun_PelletCount = RandRange(_settings.MinShotgunPelletCount, _settings.MaxShotgunPelletCount),
                    () => g.Spread_Shotgun_ConeAngle = RandRange(_settings.MinShotgunConeAngle, _settings.MaxShotgunConeAngle),
                    () => g.Spread_Sinusoidal_Amplitude = RandRange(_settings.MinSinAmplitude, _settings.MaxSinAmplitude),
                    () => g.Spread_Sinusoidal_Frequency = RandRange(_settings.MinSinFrequency, _settings.MaxSinFrequency),
                    () => g.Melee_Arc_ArcDegrees = RandRange(_settings.MinArcDegrees, _settings.MaxArcDegrees),
                    () => g.Melee_Thrust_LungeDistance = RandRange(_settings.MinLungeDistance, _settings.MaxLungeDistance),
                    () => g.Spread_LShape_CornerAngle = RandRange(_settings.MinLShapeCornerAngle, _settings.MaxLShapeCornerAngle),
                    () => g.Spread_LShape_LegLengthRatio = RandRange(_settings.MinLShapeLegLengthRatio, _settings.MaxLShapeLegLengthRatio),
                    () => g.Spread_LShape_TurnSmoothness = RandRange(_settings.MinLShapeTurnSmoothness, _settings.MaxLShapeTurnSmoothness),
                };

                // The lambdas capture the parameter g itself, so their writes are seen by the
                // Clamp and return below. The 13 numeric entries reset a gene uniformly over its
                // whole bound range, unlike Creep's small step, and the 5 enum entries flip a
                // gene.
                var enumActions = new List<Action>
                {
                    () => g.WeaponType  = FlipEnum(g.WeaponType),
                    () => g.Element     = FlipEnum(g.Element),
                    () => g.Spread      = FlipEnum(g.Spread),
                    () => g.MeleePattern = FlipEnum(g.MeleePattern),
                    () => g.Spread_LShape_TurnDirection = FlipEnum(g.Spread_LShape_TurnDirection),
                };

                // mix them
                var actionPool = new List<Action>(numericActions.Count + enumActions.Count);
                actionPool.AddRange(numericActions);
                actionPool.AddRange(enumActions);

                // randomly pick k unique actions and apply them
                for (int i = 0; i < k && actionPool.Count > 0; i++)
                {
                    // Removing each chosen action from the pool means the k = 1 +
                    // Next(MaxSaltGenes) picks hit k distinct genes; with MaxSaltGenes 5 that is 1
                    // to 5 of the 18 entries.
                    int idx = _rng.Next(actionPool.Count);
                    Action action = actionPool[idx];
                    actionPool.RemoveAt(idx);
                    action();
                }
            }

            // Re-applies the numeric bounds to every numeric gene before the genome is returned.
            Clamp(ref g);
            return g;
        }

        /// <summary>
        /// Contains uses WeaponGenome's equality, so what counts as a duplicate depends on that
        /// type. Each failed attempt runs a full Mutate and checks again. After the attempts are
        /// used up the genome is added anyway, so every call grows the list by exactly one and the
        /// fill loop in EvolveOneGeneration always advances.
        /// </summary>
        private void TryAddUnique(List<WeaponGenome> list, WeaponGenome g, int attempts = 5)
        {
            for (int i = 0; i < attempts; i++)
            {
                if (!list.Contains(g))
                {
                    list.Add(g);
                    return;
                }
                g = Mutate(g);
            }
            // ultimate fallback (avoid infinite loop bc maybe its impossible)
            list.Add(g);
        }

        /// <summary>
        /// Covers the 13 numeric genes only; enum genes are left unchanged.
        /// </summary>
        private void Clamp(ref WeaponGenome g)
        {
            // More Functional Genes
            g.Damage = Clamp(g.Damage, _settings.MinDamage, _settings.MaxDamage);
            g.Cooldown = Clamp(g.Cooldown, _settings.MinCooldown, _settings.MaxCooldown);
            g.Range = Clamp(g.Range, _settings.MinRange, _settings.MaxRange);
            g.Knockback = Clamp(g.Knockback, _settings.MinKnockback, _settings.MaxKnockback);

            g.Spread_Shotgun_PelletCount = Clamp(g.Spread_Shotgun_PelletCount, _settings.MinShotgunPelletCount, _settings.MaxShotgunPelletCount);
            g.Spread_Shotgun_ConeAngle = Clamp(g.Spread_Shotgun_ConeAngle, _settings.MinShotgunConeAngle, _settings.MaxShotgunConeAngle);
            g.Spread_Sinusoidal_Amplitude = Clamp(g.Spread_Sinusoidal_Amplitude, _settings.MinSinAmplitude, _settings.MaxSinAmplitude);
            g.Spread_Sinusoidal_Frequency = Clamp(g.Spread_Sinusoidal_Frequency, _settings.MinSinFrequency, _settings.MaxSinFrequency);
            g.Spread_LShape_CornerAngle = Clamp(g.Spread_LShape_CornerAngle, _settings.MinLShapeCornerAngle, _settings.MaxLShapeCornerAngle);
            g.Spread_LShape_LegLengthRatio = Clamp(g.Spread_LShape_LegLengthRatio, _settings.MinLShapeLegLengthRatio, _settings.MaxLShapeLegLengthRatio);
            g.Spread_LShape_TurnSmoothness = Clamp(g.Spread_LShape_TurnSmoothness, _settings.MinLShapeTurnSmoothness, _settings.MaxLShapeTurnSmoothness);

            g.Melee_Arc_ArcDegrees = Clamp(g.Melee_Arc_ArcDegrees, _settings.MinArcDegrees, _settings.MaxArcDegrees);
            g.Melee_Thrust_LungeDistance = Clamp(g.Melee_Thrust_LungeDistance, _settings.MinLungeDistance, _settings.MaxLungeDistance);
        }

        /// <summary>
        /// Rejection sampling: it redraws until the value differs from current, so each other value
        /// is equally likely, e.g. 1/3 each for an enum with four values.
        /// </summary>
        private T FlipEnum<T>(T current) where T : struct, Enum
        {
            var values = (T[])Enum.GetValues(typeof(T));
            T newVal;
            do { newVal = values[_rng.Next(values.Length)]; }
            while (EqualityComparer<T>.Default.Equals(newVal, current));
            return newVal;
        }

        // ---------- BLX-α helpers ----------

        private float BLX(float a, float b, float alpha)
        {
            // Example: a = 10, b = 14, alpha = 0.3 gives range 4 and an interval of [8.8, 15.2).
            // With alpha 0 the result lies between the parents, and equal parents always give back
            // that value.
            float min = MathF.Min(a, b), max = MathF.Max(a, b);
            float range = max - min;
            float low = min - alpha * range;
            float high = max + alpha * range;
            return RandRange(low, high);
        }

        // Used for mutation: small proportional delta, clamped
        private float Creep(float v, float min, float max)
        {
            // The step is uniform in [-s, s] with s = max(0.05 * max(0.001, v), 0.05). For v = 10,
            // s = 0.5; for v = 0.5 or any negative v, the 0.05 floor applies.
            float sigmaRel = 0.05f;
            float delta = (Rand() * 2f - 1f) * MathF.Max(sigmaRel * MathF.Max(0.001f, v), sigmaRel);
            return Clamp(v + delta, min, max);
        }

        /// <summary>
        /// A plain float clamp, used by Creep and by the genome-wide Clamp overload.
        /// </summary>
        private static float Clamp(float v, float min, float max)
        {
            if (v < min) return min;
            if (v > max) return max;
            return v;
        }

        /// <summary>
        /// Returns a value in [0, 1), so comparing it against a rate of p succeeds with probability
        /// p.
        /// </summary>
        private float Rand() => (float)_rng.NextDouble();
        /// <summary>
        /// Returns a value in [min, max).
        /// </summary>
        private float RandRange(float min, float max) => min + (float)_rng.NextDouble() * (max - min);
    }
}
