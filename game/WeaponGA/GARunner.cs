/*
 * A Unity component that drives GAEngine for the currently selected level and character and turns
 * each generation into a short list of weapon offers. Start builds a FitnessContext from
 * RuntimeSelections, chooses seed genomes and creates the engine, so it must run before RunGA.
 * RunGA is a coroutine that evolves one generation per step, re-scores the population, decodes the
 * best few plus a random sample into WeaponConfigs and raises OnOffersReady.
 * SavePopulationForNextRun stores clones of the current population, which a later Start call uses
 * as seeds.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace WeaponGA
{
    public sealed class GARunner : MonoBehaviour
    {
        public GASettings Settings;
        /// <summary>
        /// The second argument is true while more generations remain and false on the last one.
        /// </summary>
        public event Action<IReadOnlyList<WeaponConfig>, bool> OnOffersReady;

        private IFitnessEvaluator _fitness;
        private GAEngine _engine;
        private FitnessContext _ctx;
        /// <summary>
        /// Null until SavePopulationForNextRun is called; once set, Start seeds the engine from
        /// clones of it instead of from bootstrap seeds.
        /// </summary>
        private List<WeaponGenome> _cachedSeeds;
        public List<WeaponConfig> _currentOffers;
        public IReadOnlyList<WeaponConfig> CurrentOffers => _currentOffers; // read-only view

        void Start()
        {
            Settings = new GASettings();

            _currentOffers = new List<WeaponConfig>();


            LevelName level = RuntimeSelections.SelectedLevel;
            CharacterName character = RuntimeSelections.SelectedCharacter;
            WeaponElement planetElement = GAContextMappings.GetPlanetElementForLevel(level);
            var affinity = GAContextMappings.CreateAffinityForCharacter(character);

            _ctx = new FitnessContext
            {
                PlanetElement = planetElement,
                CharacterAffinity = affinity
            };

            // IMPORTANT: keep the ORIGINAL generated seeds only on the first run.
            var seeds = _cachedSeeds != null ? ClonePop(_cachedSeeds) : PopulationBootstrap.CreateSeeds().ToList();


            // Fitness = Theme + Affinity
            _fitness = new ThemePreferenceFitness
            {
                ThemeWeight = 0.5f,
                PrefWeight = 0.5f
            };

            _engine = new GAEngine(Settings, _fitness, seeds);

            Debug.Log($"PlanetElement = {_ctx.PlanetElement}");
            Debug.Log($"CharacterAffinity = {_ctx.CharacterAffinity.GetType().Name}");
            Debug.Log(new string('-', 60));
        }


        public IEnumerator RunGA()
        {
            for (int gen = 1, gens = Settings.Generations; gen <= gens; gen++)
            {
                _currentOffers.Clear(); // Preps the offers for the handoff, we clear current ones first

                _engine.EvolveOneGeneration(_ctx);   // selection → crossover → mutate → elitism
                _engine.EvaluateAll(_ctx);           // refresh fitness after offspring created

                // Each genome is decoded and scored again here, then sorted best first.
                var scored = _engine.Population
                    .Select(g => (fit: _fitness.Evaluate(Decoder.Decode(g), _ctx), g))
                    .OrderByDescending(x => x.fit)
                    .ToList();

                // With the defaults and 20 genomes, this gives the single best genome plus 3 of
                // the other 19, for 4 offers.
                int topK = Mathf.Clamp(Settings.PresentTopK, 0, scored.Count);
                var presentSet = new List<(float, WeaponGenome)>(topK + Settings.PresentRandomN);
                presentSet.AddRange(scored.Take(topK));
                var rest = scored.Skip(topK).ToList();
                int randomToTake = Mathf.Clamp(Settings.PresentRandomN, 0, Mathf.Max(0, rest.Count));
                // XOR with the generation number gives each generation its own reproducible
                // sampling sequence.
                var rng = new System.Random(Settings.Seed ^ gen); // deterministic per gen
                presentSet.AddRange(SampleWithoutReplacementUniform(rest, randomToTake, rng));


                foreach (var (_, g) in presentSet)
                {
                    _currentOffers.Add(Decoder.Decode(g));
                }

                // False only on the final generation.
                bool shouldPause = (gen != gens);

                // Raise event with the current offers.
                OnOffersReady?.Invoke(_currentOffers, shouldPause);

                // When run as a Unity coroutine, execution resumes on the next frame. The same
                // _currentOffers list is cleared at the start of the next generation, so
                // subscribers that keep the reference will see it change.
                yield return null; // pause each gen
            }
            Debug.Log("GA Done.");
        }

        static IEnumerable<(float, WeaponGenome)> SampleWithoutReplacementUniform(
            List<(float, WeaponGenome)> pool, int n, System.Random rng)
        {
            for (int i = 0; i < pool.Count && n > 0; i++)
            {
                // A partial Fisher–Yates shuffle that reorders the pool in place and runs lazily
                // as the caller enumerates it. It yields min(n, pool.Count) distinct items.
                int j = i + rng.Next(pool.Count - i);
                (pool[i], pool[j]) = (pool[j], pool[i]);
                yield return pool[i];
                n--;
            }
        }

        static List<WeaponGenome> ClonePop(IEnumerable<WeaponGenome> pop)
            => pop.Select(g => g.Clone()).ToList();

        public void SavePopulationForNextRun()
        {
            _cachedSeeds = ClonePop(_engine.Population);
        } // Cache the current population for the next round

    }

}
