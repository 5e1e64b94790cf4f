/*
 * Defines the shared vocabulary of the weapon system. It holds enums for weapon family, element,
 * projectile spread and melee pattern, and a serializable WeaponConfig whose flat fields carry
 * every parameter regardless of family. It also declares two interfaces that score a config, and
 * static holders for the chosen level and character. Which fields matter depends on WeaponType,
 * Spread and MeleePattern.
 */
using System;

namespace WeaponGA
{
    // =========================================================================
    // 枚举
    // =========================================================================

    // 武器系:近战 or 远程.
    public enum WeaponType { Melee, Ranged }
    public enum WeaponElement { None, Fire, Ice, Poison }
    // ProjectileSpread 只对 Ranged 生效;Melee 走 MeleePattern.
    public enum ProjectileSpread { Straight, Shotgun, Sinusoidal, LShape }
    public enum TurnDirection { Left, Right }
    // MeleePattern 只对 Melee 生效;Ranged 走 ProjectileSpread.
    public enum MeleePattern { Arc, Thrust }

    // =========================================================================
    // 评估接口
    // =========================================================================

    // 角色对某把武器的偏好
    public interface ICharacterAffinity
    {
        float Preference(WeaponConfig cfg);
    }

    // 武器适应度评估
    public interface IFitnessEvaluator
    {
        /// <summary>
        /// Receives a FitnessContext alongside the config, so one config can score differently
        /// under different contexts, whereas Preference sees only the config.
        /// </summary>
        float Evaluate(WeaponConfig cfg, FitnessContext ctx);
    }

    // =========================================================================
    // 配置(统一文件)
    // =========================================================================

    [Serializable]
    public class WeaponConfig
    {
        public WeaponType WeaponType;  // 武器系:Melee vs Ranged
        public WeaponElement Element;
        public ProjectileSpread Spread;  // 远程出弹形状(Ranged only)

        /// <summary>
        /// Pellet count and cone angle apply when Spread is Shotgun.
        /// </summary>
        public int Shotgun_PelletCount;
        public float Shotgun_ConeAngle;

        // 正弦抖动参数(Spread=Sinusoidal 时使用)
        public float Sin_Amplitude;
        public float Sin_Frequency;

        // L 形转弯参数(Spread=LShape 时使用)
        public float LShape_CornerAngle;
        public float LShape_LegLengthRatio;
        public float LShape_TurnSmoothness;
        public TurnDirection LShape_TurnDirection;

        // 近战动作模式(Melee only)
        public MeleePattern MeleePattern;
        // Arc: 扇形横扫的扇形角度(度)
        public float Arc_ArcDegrees;
        // Thrust: 刺出长度(世界单位)
        public float Thrust_LungeDistance;

        /// <summary>
        /// Holds whole numbers only, while the seed genomes use fractional damage such as 6.5.
        /// </summary>
        public int Damage;
        public float Cooldown;
        public float Range;
        public float Knockback;  // 击退强度,0=无击退
    }

    // =========================================================================
    // 角色选择 / 关卡选择
    // =========================================================================

    public enum CharacterName { Astronaut, Ghost, Knight }
    public enum LevelName { Mars, Neptune, Terra }

    // 当前选中的关卡和角色
    public static class RuntimeSelections
    {
        /// <summary>
        /// Static properties keep a single selection for the whole process. Until they are
        /// assigned, they read as the first enum members, Mars and Astronaut.
        /// </summary>
        public static LevelName SelectedLevel { get; set; }
        public static CharacterName SelectedCharacter { get; set; }
    }
}
