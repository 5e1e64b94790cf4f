/*
 * Tests genetic-algorithm weapon breeding at two levels. In a running game, the GARunner raises
 * one batch of offers per generation while the ship lands. In isolation, a GAEngine seeded by
 * PopulationBootstrap is evolved against a fixed Knight-on-Mars fitness context. The checks cover
 * population size, gene bounds, duplicates, seed repeatability, elitism, an empty population,
 * ThemePreferenceFitness scoring from planet element and character affinity, and the Decoder's
 * rounding.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using WeaponGA;
using Xunit;

namespace Tests
{
    public class WeaponBreedingTests
    {
        /// <summary>
        /// System.Text.Json skips fields unless IncludeFields is set. Here it turns each offer into
        /// a JSON string that compares by value across runs.
        /// </summary>
        static readonly JsonSerializerOptions Fields = new JsonSerializerOptions { IncludeFields = true };

        /// <summary>
        /// The handler is subscribed before the four-second wait, so every generation raised while
        /// landing is recorded. The Game, with its default seed 7, is disposed before returning.
        /// </summary>
        static List<(List<string> offers, bool more)> RunLevelUp()
        {
            using var game = new Game();
            game.Enter();
            var generations = new List<(List<string>, bool)>();
            Game.Find<GARunner>().OnOffersReady += (offers, more) =>
                generations.Add((offers.Select(o => JsonSerializer.Serialize(o, Fields)).ToList(), more));
            game.Do("wait 4");
            return generations;
        }

        [Fact]
        public void Landing_breeds_and_presents_top_and_random_offers_each_generation_repeatably()
        {
            var run = RunLevelUp();

            // One event per configured generation, and `more` is true for every generation but the
            // last.
            Assert.Equal(new GASettings().Generations, run.Count);
            for (int g = 0; g < run.Count; g++)
            {
                Assert.Equal(4, run[g].offers.Count);
                Assert.Equal(g < run.Count - 1, run[g].more);
            }
            // A second, separate run must produce the same JSON for every generation.
            Assert.Equal(run.Select(r => r.offers), RunLevelUp().Select(r => r.offers));
        }

        static FitnessContext KnightOnMars() => new FitnessContext
        {
            PlanetElement = GAContextMappings.GetPlanetElementForLevel(LevelName.Mars),
            CharacterAffinity = GAContextMappings.CreateAffinityForCharacter(CharacterName.Knight)
        };

        /// <summary>
        /// Evolves from the bootstrap seeds unless other seeds are given.
        /// </summary>
        static GAEngine Engine(GASettings settings, IEnumerable<WeaponGenome> seeds = null) =>
            new GAEngine(settings, new ThemePreferenceFitness(), seeds ?? PopulationBootstrap.CreateSeeds());

        [Fact]
        public void A_generation_keeps_its_size_stays_in_bounds_and_has_no_duplicates()
        {
            var s = new GASettings();
            var engine = Engine(s);
            for (int i = 0; i < 10; i++) engine.EvolveOneGeneration(KnightOnMars());

            Assert.Equal(20, engine.Population.Count);
            // Distinct uses WeaponGenome's own equality, so no two of the 20 genomes may compare
            // equal.
            Assert.Equal(20, engine.Population.Distinct().Count());
            Assert.All(engine.Population, g =>
            {
                Assert.InRange(g.Damage, s.MinDamage, s.MaxDamage);
                Assert.InRange(g.Cooldown, s.MinCooldown, s.MaxCooldown);
                Assert.InRange(g.Range, s.MinRange, s.MaxRange);
                Assert.InRange(g.Spread_Shotgun_PelletCount, s.MinShotgunPelletCount, s.MaxShotgunPelletCount);
                Assert.InRange(g.Melee_Arc_ArcDegrees, s.MinArcDegrees, s.MaxArcDegrees);
            });
        }

        [Fact]
        public void Selection_raises_the_mean_fitness_and_the_same_seed_repeats_the_run()
        {
            var fitness = new ThemePreferenceFitness();
            // Decodes each genome to a config, then averages its fitness in the Knight-on-Mars
            // context.
            float Mean(GAEngine e) => e.Population.Average(g => fitness.Evaluate(Decoder.Decode(g), KnightOnMars()));
            var a = Engine(new GASettings());
            var b = Engine(new GASettings());
            // c differs from a and b only by Seed = 1.
            var c = Engine(new GASettings { Seed = 1 });
            float before = Mean(a);
            for (int i = 0; i < 15; i++)
            {
                a.EvolveOneGeneration(KnightOnMars());
                b.EvolveOneGeneration(KnightOnMars());
                c.EvolveOneGeneration(KnightOnMars());
            }

            Assert.True(Mean(a) > before);
            // Assert.Equal compares the two populations element by element, in order.
            Assert.Equal(a.Population, b.Population);
            Assert.NotEqual(a.Population, c.Population);
        }

        [Fact]
        public void Elites_carry_over_unchanged_and_an_empty_population_is_left_alone()
        {
            var fitness = new ThemePreferenceFitness();
            var engine = Engine(new GASettings { ElitismFraction = 0.1f });
            // The fittest genome is found before evolving, and with a 0.1 elitism fraction it must
            // survive unchanged.
            var best = engine.Population.OrderByDescending(g => fitness.Evaluate(Decoder.Decode(g), KnightOnMars())).First();
            engine.EvolveOneGeneration(KnightOnMars());
            Assert.Contains(best, engine.Population);

            // Evolving with no seeds must leave the population empty rather than fail.
            var empty = Engine(new GASettings(), new WeaponGenome[0]);
            empty.EvolveOneGeneration(KnightOnMars());
            Assert.Empty(empty.Population);
        }

        [Fact]
        public void Fitness_weighs_the_planet_element_and_the_clamped_character_preference()
        {
            var fitness = new ThemePreferenceFitness();
            var fireMelee = new WeaponConfig { Element = WeaponElement.Fire, WeaponType = WeaponType.Melee, Damage = 20, Cooldown = 3f };
            var iceRanged = new WeaponConfig { Element = WeaponElement.Ice, WeaponType = WeaponType.Ranged, Cooldown = 0.25f };

            // With no character affinity, a matching planet element alone scores 0.5.
            Assert.Equal(0.5f, fitness.Evaluate(fireMelee, new FitnessContext { PlanetElement = WeaponElement.Fire }));
            Assert.Equal(0f, fitness.Evaluate(iceRanged, new FitnessContext { PlanetElement = WeaponElement.None }));
            // Without a planet element, the low-cooldown affinity alone gives 0.25 s a score of
            // 0.5.
            Assert.Equal(0.5f, fitness.Evaluate(iceRanged, new FitnessContext { CharacterAffinity = new LowCooldownAffinity() }));
            // Compared to 3 decimal places: 0.625 s sits at the midpoint preference.
            Assert.Equal(0.5f, new LowCooldownAffinity().Preference(new WeaponConfig { Cooldown = 0.625f }), 3);
            // With both other weights at zero, this affinity scores damage 17 as 0.
            Assert.Equal(0f, new LowDamageLowCooldownMeleeAffinity(cooldownWeight: 0f, meleeWeight: 0f).Preference(new WeaponConfig { Damage = 17 }));
            Assert.True(new HighDamageHighCooldownAffinity().Preference(fireMelee) > new HighDamageHighCooldownAffinity().Preference(iceRanged));
            // A character value outside the mapping yields no affinity.
            Assert.Null(GAContextMappings.CreateAffinityForCharacter((CharacterName)9));
            Assert.Equal(WeaponElement.Poison, GAContextMappings.GetPlanetElementForLevel(LevelName.Terra));
        }

        [Fact]
        public void Decoding_rounds_damage_and_pellets_to_even()
        {
            // Both halves round to the even neighbour, so 2.5 becomes 2 and 3.5 becomes 4. The arc
            // degrees pass through unchanged.
            var cfg = Decoder.Decode(new WeaponGenome { Damage = 2.5f, Spread_Shotgun_PelletCount = 3.5f, Melee_Arc_ArcDegrees = 77f });
            Assert.Equal(2, cfg.Damage);
            Assert.Equal(4, cfg.Shotgun_PelletCount);
            Assert.Equal(77f, cfg.Arc_ArcDegrees);
        }
    }
}
