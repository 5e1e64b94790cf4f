/// <summary>
/// This is for balancing the GA tools
/// </summary>
namespace WeaponGA
{
    public class GASettings
    {
        // Core
        public int Seed = 10132000;
        /// <summary>
        /// Higher values raise selection pressure; must be at least 1 or selection fails.
        /// </summary>
        public int TournamentSize = 5;
        public float CrossoverRate = 0.85f;         // prob to perform crossover
        public float BLXAlpha = 0.30f;         // blend amount for numeric
        public float NumericPerGeneMutation = 0.10f; // gene-wise prob
        public float CategoricalPerGeneMutation = 0.25f; // for enums/bools
        public float SaltationPerOffspring = 0.10f; // per-offspring prob of resetting a few random genes
        /// <summary>
        /// Upper bound of genes reset in one saltation; must be at least 1 because it feeds
        /// Random.Next.
        /// </summary>
        public int MaxSaltGenes = 5;
        public float CreepMagnitude = 0.10f;         // "10%" for creep
        public float ElitismFraction = 0f;         // fraction of the top of each gen copied unchanged into the next gen

        // Population / Generations / Presentation
        public int PopulationSize = 20;
        public int Generations = 25;      // length of "experience"
        /// <summary>
        /// PresentTopK plus PresentRandomN offers are shown per generation when the population is
        /// large enough.
        /// </summary>
        public int PresentTopK = 1;      // how many top to show
        public int PresentRandomN = 3;       // how many random others

        // Bounds (feel free to tweak)
        public float MinDamage = 8f;
        public float MaxDamage = 20f;
        public float MinCooldown = 0.25f;
        public float MaxCooldown = 2f;
        public float MinRange = 0.5f;
        public float MaxRange = 6f;
        public float MinKnockback = 0f;
        public float MaxKnockback = 15f;

        // Projectile types
        public int MinShotgunPelletCount = 2;
        public int MaxShotgunPelletCount = 8;
        public float MinShotgunConeAngle = 20f;
        public float MaxShotgunConeAngle = 150f;
        public float MinSinAmplitude = 20f;
        public float MaxSinAmplitude = 100f;
        public float MinSinFrequency = 2f;
        public float MaxSinFrequency = 100f;
        public float MinLShapeCornerAngle = 15f;
        public float MaxLShapeCornerAngle = 150f;
        public float MinLShapeLegLengthRatio = 0.3f;
        public float MaxLShapeLegLengthRatio = 1.5f;
        public float MinLShapeTurnSmoothness = 0f;
        public float MaxLShapeTurnSmoothness = 1f;

        // Melee types
        public float MinArcDegrees = 30f;
        public float MaxArcDegrees = 180f;
        public float MinLungeDistance = 0.1f;
        public float MaxLungeDistance = 1.5f;
    }
}
